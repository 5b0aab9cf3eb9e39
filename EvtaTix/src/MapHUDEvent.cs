/*
 * Social panel event for the map HUD: a Type kind plus the selected tab, which keeps its default
 * when not set.
 */
using System;

public class MapHUDEvent : GameEvent
{
    public enum Type
    {
        SOCIAL_PANEL_TAB_SELECTED,
        SOCIAL_PANEL_QUEST_ITEM_SELECTED,
        SOCIAL_PANEL_CLUB_JOIN_SELECTED,
        SOCIAL_PANEL_CLUB_START_SELECTED,
        SOCIAL_PANEL_QUEST_ITEM_CLAIMED,
    }

    public Type EventType { get; set; }

    public SocialPanelController.SocialPanelTabs TabSelected { get; set; }
}
