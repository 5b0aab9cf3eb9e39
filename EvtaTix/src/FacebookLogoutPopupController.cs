/*
 * Popup that warns about a Facebook disconnect and passes the user's choice to the caller's
 * callback before closing: true for Confirm, false for Cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class FacebookLogoutPopupController : PopupController
{
	#region INSPECTOR SERIALIZED VARIABLES
		
	[SerializeField]
	private Text _bodyText;
	
	#endregion
	
	private Action<bool> _callback;

	#region PUBLIC INTERFACE
	
	public void Init(Action<bool> callback)
	{
		Init();

		_bodyText.text = ScriptLocalization.Get("UI_Facebook_Disconnect_Warning");	
		_callback = callback;		
	}

	public void Confirm()
	{
		// A null callback is allowed, and the popup still closes.
		if(_callback != null)
		{
			_callback(true);
		}

		ClosePopup();
	}

	public void Cancel()
	{
		if(_callback != null)
		{
			_callback(false);
		}

		ClosePopup();
	}
		
	#endregion
}
