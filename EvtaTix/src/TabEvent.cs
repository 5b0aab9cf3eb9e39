/*
 * Labels tab buttons: a button with a TabButtonComponent gets the whole tab object, any other gets
 * its localized tab name as text.
 */
using UnityEngine;
using UIWidgets;
using UnityEngine.UI;
using I2.Loc;

public class TabEvent : Tabs {
	protected override void SetButtonName( Button button, int index ) {
		TabButtonComponent tabButton = button.GetComponent<TabButtonComponent>();
		if ( tabButton == null ) {
			button.gameObject.SetActive( true );
			button.GetComponentInChildren<Text>().text = ScriptLocalization.Get( TabObjects[ index ].Name );
		} else {
			tabButton.SetButtonData( TabObjects[ index ] );
		}
	}
}
