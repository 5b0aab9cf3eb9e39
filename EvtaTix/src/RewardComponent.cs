using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward picture on a level's star card.
/// </summary>
public class RewardComponent : ComponentController
{
    [SerializeField] private Image _rewardImage;

    public void Init(Sprite sprite)
    {
        _rewardImage.sprite = sprite;
        Init();
    }
}
