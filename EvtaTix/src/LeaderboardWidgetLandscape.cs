/*
 * Subclass of LeaderboardWidget that adds nothing and keeps all its behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;
using I2.Loc;

public class LeaderboardWidgetLandscape : LeaderboardWidget
{
}
