/*
 * Popup that runs the base Init and then shows hint text supplied by the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceTouchPopupController : PopupController 
{		
	[SerializeField]
	Text _hintText;

	#region Public Interface	

	public void Init(string text)
	{
		base.Init();

		_hintText.text = text;
	}

	#endregion Public Interface
}
