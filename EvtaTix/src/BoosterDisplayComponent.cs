using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A booster a bundle gives: its picture and how many.
/// </summary>
public class BoosterDisplayComponent : ComponentController
{
    [SerializeField] private Image _boosterImage;
    [SerializeField] private Text _countText;

    public void Init(Sprite sprite, int count)
    {
        _boosterImage.sprite = sprite;
        _countText.text = count.ToString();
        Init();
    }
}
