/*
 * Shows a tutorial popup with a localized message and close and skip buttons. Setup stores a
 * callback for each button, and each button handler passes its callback to the inherited
 * ClosePopup. Setup must run before either button is pressed.
 */
using UnityEngine;
using Prime31;
using System;
using I2.Loc;
using UnityEngine.UI;


public class BoardMatchInfoController : PopupControllerFTUE
{
	[SerializeField]
	private Transform _parentForChildren;

	[SerializeField]
	private Localize _localizedMessage;

	[SerializeField]
	private GameObject _skipButton;


	private Action _closePopupCallback;
	private Action _skipPopupCallback;


    public Transform ParentForChildren	{ get { return _parentForChildren; } }


	public void Setup(string localizationTerm, Action closeCallback, Action skipCallback)
    {

		if(_localizedMessage != null)
		{
			_localizedMessage.SetTerm(localizationTerm, null);
		}

		// The skip button is hidden when no skip callback is given, so skipping is only offered
		// when the caller handles it.
		_skipButton.SetActive(skipCallback != null);

		_closePopupCallback = closeCallback;
		_skipPopupCallback = skipCallback;
    }

	public void OnCloseButtonPressed()
	{
		ClosePopup(_closePopupCallback);
	}

	public void OnSkipButtonPressed()
	{
		ClosePopup(_skipPopupCallback);
	}
}
