using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One requirement on a quest card: the item's icon and how many of it the player has against how
/// many the quest needs.
/// </summary>
public class QuestCostComponent : MonoBehaviour {
    [SerializeField] Image _icon;
    [SerializeField] Text _countText;

    /// <summary>
    /// With showBalanceOnly the count shows what the player has, without what is needed.
    /// </summary>
    public void Init(string itemId, int balance, int required, bool showBalanceOnly) {
        _icon.sprite = ContentManager.Instance.GetSprite(itemId);
        _countText.text = showBalanceOnly ? balance.ToString() : balance + "/" + required;
    }
}
