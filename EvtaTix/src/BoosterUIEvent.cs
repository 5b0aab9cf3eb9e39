/*
 * Booster UI event: the Event property names the kind, and it carries the selected Booster, an
 * enabled flag and a BoosterType.
 */
using UnityEngine;
using EvtaTix.Match;
using EvtaTix.Match.Core;

public class BoosterUIEvent : GameEvent
{
	// Properties
	public UpdateEvent Event { get; set; }

	// Data
	public Booster SelectedBooster { get; set; }
	public bool Enabled { get; set; }
	public BoosterType Booster { get; set; }
	

	public enum UpdateEvent
	{
		BOOSTER_BUTTON_SELECTED,
		ENABLE_BOOSTER_BUTTON
	}
}
