using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The map's Facebook button. Without a Facebook login it opens the incentive popup, whose login
/// button asks for the login; with one it opens the logout warning, and a confirm logs out.
/// </summary>
public class FacebookConnectButton : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		AuthManager authManager = SingletonGameObject<GameManager>.Instance.AuthManager;
		if (!authManager.IsFacebookLoggedIn)
		{
			SingletonGameObject<UIManager>.Instance.OpenPopup<FacebookIncentiveRewardPopupController>().Init();
			return;
		}

		SingletonGameObject<UIManager>.Instance.OpenPopup<FacebookLogoutPopupController>().Init((bool confirmed) =>
		{
			if (confirmed)
			{
				authManager.FacebookLogout();
			}
		});
	}
}
