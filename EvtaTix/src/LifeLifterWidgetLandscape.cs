/*
 * Subclass of LifeLifterWidget that adds nothing and keeps all its behavior.
 */
using EvtaTix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UIWidgets;

public class LifeLifterWidgetLandscape : LifeLifterWidget
{

}
