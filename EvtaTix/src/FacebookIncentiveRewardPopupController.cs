/*
 * Popup that asks for a Facebook login through the global event hub and scales its content to fit
 * the current screen orientation.
 */
using UnityEngine;

public class FacebookIncentiveRewardPopupController : PopupController 
{	
	[SerializeField]
	RectTransform childRoot;

	#region PopupController Implementation

	public override void Init()
	{	
		base.Init();

		SetScale();
	}

	public void OnLoginRequest()
	{
		// The listener is added before the request is raised, so a completion sent in response can
		// reach OnLogin.
		Events.Instance.AddListener<AuthEvent>(OnLogin, false);
		Events.Instance.Raise(new AuthEvent{EventType = AuthEvent.Type.FBLoginRequested});
	}

	private void OnLogin(AuthEvent msg)
	{
		// Other AuthEvent types are ignored, and the listener stays until a completion event
		// arrives.
		if(msg.EventType != AuthEvent.Type.FBLoginRequestComplete )
		{
			return;
		}
		Events.Instance.RemoveListener<AuthEvent>(OnLogin);
	}
	
	public override void OnDestroy()
	{
		// Removes the listener in case no completion ever arrived, so the destroyed popup is not
		// called later.
		Events.Instance.RemoveListener<AuthEvent>(OnLogin);

		base.OnDestroy();		
	}	
	#endregion
	
	#region Window Sizing
	
	void SetScale()
	{
		if( _currentOrientation == ScreenOrientation.Landscape )
		{
			// In landscape, X and Y shrink to 80% while Z stays at 1.
			childRoot.localScale = new Vector3( 0.8f, 0.8f, 1.0f);
		}
		else		
		{
			childRoot.localScale = new Vector3( 1.0f, 1.0f, 1.0f);
		}
	}
	
	override protected void OnOrientationChanged()
	{
		SetScale();
	}	
	
	#endregion	
}
