/*
 * Widget whose buy button opens a modal LifeLifterPopupController and calls its Init.
 */
using EvtaTix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UIWidgets;

public class LifeLifterWidget : WidgetController
{
    public void OnBuyButton()
    {
        SingletonGameObject<UIManager>.Instance.OpenPopup<LifeLifterPopupController>(isModal: true).Init();
    }
}
