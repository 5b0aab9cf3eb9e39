using System;
using System.Collections.Generic;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using UIWidgets;
using UnityEngine;

/// <summary>
/// The social panel over the map, with a tab for the quests, the map overview, the scrapbook, the
/// club and the friends. The HUD's buttons open it on a tab; a selected tab gets its widget afresh
/// and raises MapHUDEvent SOCIAL_PANEL_TAB_SELECTED.
/// </summary>
public class SocialPanelController : SingletonGameObject<SocialPanelController>
{
    public enum SocialPanelTabs
    {
        Quests,
        Map,
        Scrapbook,
        Club,
        Friends,
    }

    [SerializeField]
    private TabsIcons _tabs;

    private WidgetController _widget;

    private void Start()
    {
        List<Tab> tabs = new List<Tab>();
        foreach (SocialPanelTabs tab in Enum.GetValues(typeof(SocialPanelTabs)))
        {
            GameObject tabObject = new GameObject(tab.ToString());
            tabObject.transform.SetParent(_tabs.transform, false);
            tabs.Add(new TabIcons { Name = tab.ToString(), TabObject = tabObject });
        }

        // The buttons are made before the panel listens, so the tab shown first gets its widget
        // only when the panel opens.
        _tabs.TabObjects = tabs.ToArray();
        _tabs.Start();
        _tabs.OnTabSelect.AddListener(OnTabSelected);
        _tabs.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the panel on the tab of that name (a SocialPanelTabs name).
    /// </summary>
    public void OpenPanel(string tabName)
    {
        _tabs.gameObject.SetActive(true);
        AudioManager.Instance.PlaySound(AudioIdentifier.SOCIAL_PANEL_OPEN);
        _tabs.SelectTab(tabName);
    }

    public void ClosePanel()
    {
        SingletonGameObject<UIManager>.Instance.RemoveWidget(_widget);
        _widget = null;
        _tabs.gameObject.SetActive(false);
        AudioManager.Instance.PlaySound(AudioIdentifier.SOCIAL_PANEL_CLOSE);
    }

    private void OnTabSelected(int index)
    {
        SocialPanelTabs tab = (SocialPanelTabs)index;
        UIManager uiManager = SingletonGameObject<UIManager>.Instance;
        GameObject tabObject = _tabs.TabObjects[index].TabObject;
        uiManager.RemoveWidget(_widget);
        switch (tab)
        {
            case SocialPanelTabs.Quests:
                _widget = uiManager.AddWidget<QuestPanelWidget>(tabObject);
                break;
            case SocialPanelTabs.Map:
                _widget = uiManager.AddWidget<MapPanelWidget>(tabObject);
                break;
            case SocialPanelTabs.Scrapbook:
                _widget = uiManager.AddWidget<InventoryPanelWidget>(tabObject);
                break;
            case SocialPanelTabs.Friends:
                _widget = uiManager.AddWidget<InboxPanelWidget>(tabObject);
                break;
            case SocialPanelTabs.Club:
                // A player in a club gets the club hall, any other the search for a club.
                if (SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild != null)
                    _widget = uiManager.AddWidget<GuildMemberPanelWidget>(tabObject);
                else
                    _widget = uiManager.AddWidget<GuildRequirementPanelWidget>(tabObject);
                break;
        }

        if (_widget != null)
        {
            _widget.Init();
        }

        Events.Instance.Raise(new MapHUDEvent
        {
            EventType = MapHUDEvent.Type.SOCIAL_PANEL_TAB_SELECTED,
            TabSelected = tab
        });
    }
}
