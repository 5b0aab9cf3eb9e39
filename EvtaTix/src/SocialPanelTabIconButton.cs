using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the social panel's tabs: the tab's name and icon, and a count of the quests ready to
/// claim on the quests tab.
/// </summary>
public abstract class SocialPanelTabIconButton : TabIconButton {
    [SerializeField] private Text _countText;

    protected string TabName { get; set; }

    public override void SetData(TabIcons tab)
    {
        TabName = tab.Name;
        SetCount();
        base.SetData(tab);
    }

    protected void SetCount()
    {
        int count = 0;
        if (TabName == SocialPanelController.SocialPanelTabs.Quests.ToString())
        {
            count = SingletonGameObject<GameManager>.Instance.QuestManager.GetCurrentQuests().FindAll(quest => quest.CanBeClaimed).Count;
        }

        _countText.text = count.ToString();
        _countText.gameObject.SetActive(count > 0);
    }
}
