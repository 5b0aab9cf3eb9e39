using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Poker game mode's personalized balloon should be displayed on game completion. This class render personalized or annonymous balloon.
/// </summary>
public class BalloonScoreMarker : MonoBehaviour
{
    [SerializeField] private GameObject _balloonFB;
    [SerializeField] private GameObject _balloonAnonymous;
    [SerializeField] private Image _socialPicture;
    [SerializeField] private Text _score;
    [SerializeField] private Image _anonymouseBalloon;
    [SerializeField] private Image _fbBalloon;

    /// <summary>
    /// Shows the anonymous or personalized balloon with the given score.
    /// </summary>
    /// <param name="balloonSprite">FB or anonymous sprite.</param>
    public void Init(bool isAnonymous, Sprite picture, int score = 0, Sprite balloonSprite = null)
    {
        // set up balloon base one anonymous/non-anonymous
        if (isAnonymous)
        {
            // is anonymous
            _balloonFB.SetActive(false);
            // Only one balloon base is active at a time. The anonymous branch never uses picture.
            _balloonAnonymous.SetActive(true);

            // A null balloonSprite keeps whatever sprite the balloon image already has.
            if (balloonSprite != null)
                _anonymouseBalloon.sprite = balloonSprite;
        }
        else
        {
            // is personalized
            _balloonFB.SetActive(true);
            _balloonAnonymous.SetActive(false);
            _socialPicture.sprite = picture;

            if (balloonSprite != null)
                _fbBalloon.sprite = balloonSprite;
        }

        // The score label is optional. When shown, the score defaults to 0 if none is given.
        if (_score != null)
            _score.text = score.ToString();
    }   
}
