using UnityEngine;

/// <summary>
/// A tutorial step that shows its indicator of type T, pointing at a tab of the social panel, until
/// the player selects that tab.
/// </summary>
public abstract class IntroSocialPanelTab<T> : SequenceItemUI where T : HUDIndicatorController
{
    [SerializeField]
    private SocialPanelController.SocialPanelTabs _tab;

    [SerializeField]
    private T _indicator;

    protected override void Enable()
    {
        _indicator.gameObject.SetActive(true);
        Events.Instance.AddListener<MapHUDEvent>(OnMapHUDEvent);
    }

    protected override void Disable()
    {
        Events.Instance.RemoveListener<MapHUDEvent>(OnMapHUDEvent);
        _indicator.gameObject.SetActive(false);
    }

    protected abstract void OnSocialPanelTabSelected();

    private void OnMapHUDEvent(MapHUDEvent evt)
    {
        if (evt.EventType == MapHUDEvent.Type.SOCIAL_PANEL_TAB_SELECTED && evt.TabSelected == _tab)
        {
            OnSocialPanelTabSelected();
            StopSequenceItem();
        }
    }
}
