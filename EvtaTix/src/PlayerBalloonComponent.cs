using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's balloon on the map overview: the equipped vehicle's balloon and, logged in to
/// Facebook, the player's picture.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class PlayerBalloonComponent : ComponentController
{
    [SerializeField] private Image _balloon;
    [SerializeField] private Image _picture;

    public void SetPlayerBalloon(Sprite balloon)
    {
        _balloon.sprite = balloon;
    }

    public void SetPlayerPicture(Sprite picture)
    {
        _picture.sprite = picture;
    }
}
