/*
 * Tab button that shows the tab's active icon, optionally at native size, and turns the icon clear
 * when no sprite is set.
 */
using UIWidgets;
using UnityEngine;

public class SocialPanelTabIconActiveButton : SocialPanelTabIconButton {
    public override void SetData(TabIcons tab)
    {
        TabName = tab.Name;
        SetCount();

        //set icon
        if (Icon != null)
        {
            Icon.sprite = tab.IconActive;
            if (SetNativeSize)
            {
                Icon.SetNativeSize();
            }
            Icon.color = Icon.sprite == null ? Color.clear : Color.white;
        }
    }
}
