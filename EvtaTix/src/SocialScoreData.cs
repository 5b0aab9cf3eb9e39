/*
 * Holds one rival score for the in-game scoreboard: a landmark or a friend score, with its marker
 * object and picture. It compares so that sorting puts the highest score first.
 */
using System;

using UnityEngine;

public class SocialScoreData : IComparable<SocialScoreData>
{
    public int Score;
    public bool IsLandmark;
    public Sprite PlayerPicture;
    public GameObject MarkerObject;

    /// <summary>
    /// The picture is set later by the GetFriendTexture callback, so PlayerPicture can still be
    /// null right after construction.
    /// </summary>
    public SocialScoreData(LeaderboardManager.LeaderboardElement entry, GameObject markerobj)
    {
        Score = entry.Score;
        IsLandmark = false;
        MarkerObject = markerobj;
        SocialManager.Instance.GetFriendTexture(
                entry.FacebookId,
                friendTexture =>
                {
                    PlayerPicture = Sprite.Create(
                            friendTexture,
                            new Rect(
                                0.0F,
                                0.0F,
                                friendTexture.width,
                                friendTexture.height),
                                new Vector2(
                                    0.5F,
                                    0.5F));
                });
    }

    public SocialScoreData(int score, bool islandmark, Sprite picture, GameObject markerobj)
    {
        Score = score;
        IsLandmark = islandmark;
        PlayerPicture = picture;
        MarkerObject = markerobj;
    }

    /// <summary>
    /// Compares in reverse: with scores 8000 and 2000, Sort puts 8000 before 2000.
    /// </summary>
    public int CompareTo(SocialScoreData compareData)
    {
        return compareData.Score.CompareTo(Score);
    }
}
