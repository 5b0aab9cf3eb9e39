using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One friend's row on a level's leaderboard: place, name, score and picture.
/// </summary>
public class LeaderboardComponent : ComponentController
{
    [SerializeField] private Text _ordinal;
    [SerializeField] private Text _name;
    [SerializeField] private Text _score;
    [SerializeField] private SocialImageComponent _picture;

    public void Init(string playerName, int score, int ordinal, string facebookId)
    {
        _ordinal.text = ordinal.ToString();
        _name.text = playerName;
        _score.text = score.ToString();
        _picture.SetImage(facebookId);
        Init();
    }
}
