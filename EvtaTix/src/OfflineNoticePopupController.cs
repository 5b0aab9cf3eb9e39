/*
 * Shows an offline notice with an optional button label. Retrying passes the stored callback to
 * ClosePopup, and the empty override turns off the back soft button.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class OfflineNoticePopupController : PopupController
{
	[SerializeField] private Text _buttonText;
	private Action _callback;

	public void Init(string buttonText, Action callback)
	{
		_callback = callback;
		if (buttonText != null)
		{
			_buttonText.text = buttonText;
		}
		Init();
	}

	protected override void HandleBackSoftButton(){}

	public void OnRetry()
	{
		ClosePopup(_callback);
	}
}
