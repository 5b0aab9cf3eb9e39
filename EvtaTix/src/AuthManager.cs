/*
 * Manages sign-in: an Amazon Cognito credentials provider supplies AWS credentials, and an
 * optional Facebook login is added to it as the "graph.facebook.com" login. Init builds the
 * provider and starts the Facebook SDK. The SDK's init callback requests the identity id, which
 * leads on to InitCredentials, RequestFacebookData, HandleFBAPIResponse and SendFacebookData. A
 * player-started FBLoginRequested event runs the Facebook login, may compare local progress with
 * server progress, and then FinishFacebookLogin refreshes credentials around AddLogin. The
 * cognitoProvider and identity fields are shared by every step, and a replaced identity id or a
 * Facebook logout restarts the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using Facebook.Unity;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.Utilities;
using EvtaTix.TransactionServer;
using Cymetec;


public class AuthManager
{
	/// <summary>
	/// Read permissions asked for on each Facebook login here, both the player-started one and the
	/// automatic re-login after a NotAuthorizedException; the read-only wrapper keeps callers from
	/// changing the list.
	/// </summary>
	private static readonly ReadOnlyCollection<string> readOnlyFBPermissions = new ReadOnlyCollection<string>(new List<string>() {
		"public_profile",
		"email",
		"user_friends",
		"user_birthday",
	});

	/// <summary>
	/// True once an identity id is stored by HandleIdentityResult or HandleIdentityChanged; it does
	/// not say whether credentials are current or whether Facebook is linked.
	/// </summary>
	public bool Authenticated => !string.IsNullOrEmpty(IdentityId);
	public string IdentityId => identity;
	/// <summary>
	/// Set true only after SendFacebookData gets a successful reply; reset by ClearCredentials,
	/// FacebookLogout and the queued identity-change action.
	/// </summary>
	public bool IsFacebookLoggedIn { get; private set; }

	/// <summary>
	/// Created in the else branch of Init; every method that uses it assumes that branch has run.
	/// </summary>
	private CognitoAWSCredentials cognitoProvider;
	private string identity;
	private DeferredEventProcessor _deferredEventProcessor;

	/// <summary>
	/// Registered in Init, so app lifecycle events are handled only after startup completes.
	/// </summary>
	private void OnStartupComplete(StartupCompleteEvent msg)
	{
		Events.Instance.AddListener<ApplicationRestartEvent>(HandleApplicationRestart);
		Events.Instance.AddListener<AppEvent>(OnAppEvent);
	}

	/// <summary>
	/// Drops the AppEvent listener added in OnStartupComplete; the restart listener itself stays
	/// registered.
	/// </summary>
	private void HandleApplicationRestart(ApplicationRestartEvent msg)
	{
		Events.Instance.RemoveListener<AppEvent>(OnAppEvent);
	}

	/// <summary>
	/// On close with an identity present, only the cached AWS credentials are cleared, so the next
	/// credentials request fetches new ones for the same identity id.
	/// </summary>
	private void OnAppEvent(AppEvent msg)
	{
		switch (msg.EventType)
		{
			case AppEvent.Type.Close:
				if (Authenticated)
				{
					cognitoProvider.ClearCredentials();
				}
				break;
		}
	}

	/// <summary>
	/// Full reset: Facebook is logged out, and Clear plus ClearIdentityCache drop the provider's
	/// state and its cached identity id.
	/// </summary>
	public void ClearCredentials()
	{
		IsFacebookLoggedIn = false;
		FB.LogOut();
		cognitoProvider.Clear();
		cognitoProvider.ClearIdentityCache();
	}

	/// <summary>
	/// Drops only the cached AWS credentials; the identity and its logins stay, so the next request
	/// gets new keys for the same identity.
	/// </summary>
	public void ForceRefreshCredentials()
	{
		cognitoProvider.ClearCredentials();
	}

	/// <summary>
	/// On success the callback gets the credentials; on failure it is not called. A service
	/// exception goes to HandleCredentialsException with a retry of this same method as its success
	/// action, so a Facebook re-login ends with the caller's callback receiving fresh credentials.
	/// Each failure that carries an exception also raises CognitoAuthError.
	/// </summary>
	public void GetCognitoCredentialsAsync(Action<Amazon.Runtime.ImmutableCredentials> callback)
	{
		// Rejected early because the success path calls the callback without a check.
		if (callback == null)
		{
			DebugLog.LogError("Cognito Credentials callback is null - this is not supported");
			return;
		}

		cognitoProvider.GetCredentialsAsync((AmazonCognitoIdentityResult<Amazon.Runtime.ImmutableCredentials> result) =>
		{
			if (result.Response != null)
			{
				callback(result.Response);
			}
			else
			{
				if (result.Exception != null)
				{
					if (result.Exception is Amazon.Runtime.AmazonServiceException)
					{
						HandleCredentialsException(result.Exception as Amazon.Runtime.AmazonServiceException, () => { GetCognitoCredentialsAsync(callback); });
					}
					else if (result.Exception is Amazon.Runtime.AmazonClientException)
					{
						HandleClientException(result.Exception as Amazon.Runtime.AmazonClientException);
					}
					else
					{
						DebugLog.LogError($"Unhandled GetCredentialsAsync exception: {result.Exception.Message}");
					}

					Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.CognitoAuthError, Info = result.Exception.ToString() });
				}
			}
		},
		null);
	}

	/// <summary>
	/// The else branch runs when no identity id is stored: it creates the provider, subscribes to
	/// identity changes and starts the Facebook SDK, and FBInitCallback continues the chain.
	/// </summary>
	public void Init()
	{
		IsFacebookLoggedIn = false;
		if (Authenticated)
		{
			InitCredentials();
		}
		else
		{
			Events.Instance.AddListener<StartupCompleteEvent>(OnStartupComplete);
			// Kept so HandleIdentityChanged can queue its restart work instead of running it
			// inside the provider's event.
			_deferredEventProcessor = SingletonGameObject<DeferredEventProcessor>.Instance;

			cognitoProvider = new CognitoAWSCredentials("YOUR_COGNITO_IDENTITY_POOL_ID", RegionEndpoint.USEast1);
			cognitoProvider.IdentityChangedEvent += HandleIdentityChanged;

			if (!FB.IsInitialized)
			{
				// FBInitCallback runs when the SDK finishes initializing; FBHideCallback only logs
				// whether the game is shown.
				FB.Init(FBInitCallback, FBHideCallback);
			}
			else
			{
				FB.ActivateApp();
			}
		}
	}

	/// <summary>
	/// The login-request listener is added only if the SDK initialized, but the identity request
	/// below runs either way. An existing Facebook session's token is attached before the identity
	/// id is requested, so Cognito resolves the identity linked to that login.
	/// </summary>
	private void FBInitCallback()
	{
		if (FB.IsInitialized)
		{
			Events.Instance.AddListener<AuthEvent>(HandleFBLoginRequest);
			FB.ActivateApp();
		}
		else
		{
			DebugLog.LogError("Failed to initialize the Facebook SDK");
		}

		if (FB.IsLoggedIn)
		{
			cognitoProvider.AddLogin("graph.facebook.com", AccessToken.CurrentAccessToken.TokenString);
		}

		cognitoProvider.GetIdentityIdAsync(HandleIdentityResult);
	}

	private void FBHideCallback(bool isGameShown)
	{
		Debug.Log("FB Hide CB: " + (isGameShown ? "shown = true" : "shown = false"));
	}

	/// <summary>
	/// On error nothing is stored, so Authenticated stays false. On success the id tags the
	/// platform profile and credentials are requested next.
	/// </summary>
	private void HandleIdentityResult(AmazonCognitoIdentityResult<string> result)
	{
		if (result.Exception != null)
		{
			DebugLog.LogError("IdentityResult Exception: " + result.Exception.Message);
			Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.CognitoAuthError, Info = result.Exception.ToString() });
			return;
		}

		identity = result.Response;
		CymetecPlatform.Instance.SetProfileUserId(identity);
		InitCredentials();
	}

	/// <summary>
	/// Success raises CognitoAuthComplete and then loads Facebook data, which only records
	/// facebook_connected=false when Facebook is not logged in. After a service exception, a
	/// successful re-login runs FinishFacebookLogin, which requests Facebook data before this
	/// method's callback raises CognitoAuthComplete.
	/// </summary>
	private void InitCredentials()
	{
		cognitoProvider.GetCredentialsAsync((AmazonCognitoIdentityResult<Amazon.Runtime.ImmutableCredentials> credentialsResult) =>
		{
			if (credentialsResult.Response != null)
			{
				Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.CognitoAuthComplete, Info = identity });
				RequestFacebookData();
			}
			else
			{
				if (credentialsResult.Exception != null)
				{
					if (credentialsResult.Exception is Amazon.Runtime.AmazonServiceException)
					{
						HandleCredentialsException(credentialsResult.Exception as Amazon.Runtime.AmazonServiceException,
						() =>
						{
							Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.CognitoAuthComplete, Info = identity });
						});
					}
					else if (credentialsResult.Exception is Amazon.Runtime.AmazonClientException)
					{
						HandleClientException(credentialsResult.Exception as Amazon.Runtime.AmazonClientException);
					}
					else
					{
						DebugLog.LogError($"Unhandled credentials exception: {(credentialsResult.Exception != null ? credentialsResult.Exception.Message : "null")}");
						Events.Instance.Raise(new TransactionErrorEvent());
					}
				}
			}
		});
	}

	/// <summary>
	/// Only an error code containing NotAuthorizedException is acted on. A processing popup is
	/// shown and Facebook login runs with userInitiated false, so a cancel or error goes to
	/// FacebookLogout, while success runs FinishFacebookLogin and then successCallback. Closing
	/// existing processing popups before opening one is a pattern repeated across this class.
	/// </summary>
	private void HandleCredentialsException(Amazon.Runtime.AmazonServiceException exception, Action successCallback)
	{
		if (exception == null)
		{
			DebugLog.LogError("Bad exception");
			return;
		}

		if (!string.IsNullOrEmpty(exception.ErrorCode) && exception.ErrorCode.Contains("NotAuthorizedException"))
		{
			SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
			SingletonGameObject<UIManager>.Instance.OpenPopup<ProcessingPopupController>().Init();
			FB.LogInWithReadPermissions(readOnlyFBPermissions,
				(fbResult) =>
				{
					FBLoginCallback(fbResult, false, successCallback);
				});
		}
		else
		{
			DebugLog.LogError($"Unhandled AmazonServiceException: {exception.ErrorCode}");
		}
	}

	/// <summary>
	/// Client-side failures are logged and reported as CognitoAuthError; nothing is retried.
	/// </summary>
	private void HandleClientException(Amazon.Runtime.AmazonClientException exception)
	{
		if (exception == null)
			return;

		DebugLog.LogError($"AmazonClientException: {exception.Message}");
		Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.CognitoAuthError, Info = exception.ToString() });
	}

	/// <summary>
	/// Keeps identity in step with the provider whenever it reports a non-empty new id.
	/// </summary>
	private void HandleIdentityChanged(object sender, EventArgs e)
	{
		var identityChangedEvent = e as CognitoAWSCredentials.IdentityChangedArgs;
		if (identityChangedEvent == null || string.IsNullOrEmpty(identityChangedEvent.NewIdentityId))
		{
			return;
		}


		identity = identityChangedEvent.NewIdentityId;

		// If there was no previous identity, don't restart the game
		if (string.IsNullOrEmpty(identityChangedEvent.OldIdentityId))
		{
			return;
		}

		// The queued action reads identity when it runs, so it uses the newest id even if several
		// changes arrive first.
		_deferredEventProcessor.QueueEvent(() =>
		{
			CymetecPlatform.Instance.SetProfileUserId(identity);
			IsFacebookLoggedIn = false;
			Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.IdentityChanged });
			SingletonGameObject<GameManager>.Instance.RestartApplication();
		});
	}

	/// <summary>
	/// Only FBLoginRequested is acted on. A temporary AppEvent listener closes the processing popup
	/// if the app closes while the Facebook dialog is open, and the login callback removes it
	/// again.
	/// </summary>
	private void HandleFBLoginRequest(AuthEvent evt)
	{
		if (evt.EventType != AuthEvent.Type.FBLoginRequested)
		{
			return;
		}

		if (FB.IsLoggedIn)
		{
			// Already logged in
			return;
		}

		SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
		SingletonGameObject<UIManager>.Instance.OpenPopup<ProcessingPopupController>().Init();
		Events.Instance.AddListener<AppEvent>(HandleAppCloseDuringFacebookLogin);

		FB.LogInWithReadPermissions(readOnlyFBPermissions,
			(fbResult) =>
			{
				Events.Instance.RemoveListener<AppEvent>(HandleAppCloseDuringFacebookLogin);
				FBLoginCallback(fbResult, true);
			});
	}

	/// <summary>
	/// Removes itself after the first Close, so the popup is closed at most once per login attempt.
	/// </summary>
	private void HandleAppCloseDuringFacebookLogin(AppEvent evt)
	{
		if (evt.EventType == AppEvent.Type.Close)
		{
			SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
			Events.Instance.RemoveListener<AppEvent>(HandleAppCloseDuringFacebookLogin);
		}
	}

	/// <summary>
	/// userInitiated is true for a login the player asked for and false for the automatic re-login.
	/// On cancel or error, only the automatic case logs out and resets credentials. On success, a
	/// player-started login with existing local progress first fetches server progress for the
	/// Facebook user id; any other success finishes the login directly.
	/// </summary>
	private void FBLoginCallback(ILoginResult result, bool userInitiated, Action onSuccessCallback = null)
	{
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
		{
			SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
			if (result.Cancelled)
			{
				// Login Cancelled
			}
			else
			{
				DebugLog.LogError($"FB login error: {result.Error}");
			}

			if (!userInitiated)
			{
				// The user is being logged in with FB automatically and we need to log out of FB and reset our credentials to unauth.
				DebugLog.LogError($"Logging user out due to FB Login Callback cancel[ {result.Cancelled}] or failure : {result.Error}");
				FacebookLogout();
			}
		}
		else
		{
			SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
			SingletonGameObject<UIManager>.Instance.OpenPopup<ProcessingPopupController>().Init();
			if (userInitiated && SingletonGameObject<PlayerPersistenceManager>.Instance.HasPlayerMadeAnyProgress())
			{
				// This user previously played the game without FB and chose to log in; we need to fetch their progress on the server
				SingletonGameObject<PlayerTransactionManager>.Instance.FetchPlayerProgress(AccessToken.CurrentAccessToken.UserId, (transactionResult) =>
				{
					OnPlayerProgressFetched(transactionResult, onSuccessCallback);
				});
			}
			else
			{
				FinishFacebookLogin(onSuccessCallback);
			}
		}
	}

	/// <summary>
	/// There are three outcomes. A failed request logs out of Facebook and raises
	/// TransactionErrorEvent. Status 204 finishes the login. Any other success opens the overwrite
	/// popup with the server's level and inventory; confirming finishes the login and declining
	/// logs out of Facebook.
	/// </summary>
	private void OnPlayerProgressFetched(TransactionResult transactionResult, Action onSuccessCallback)
	{
		if (!transactionResult.Successful)
		{
			DebugLog.LogError($"Could not fetch player progress for account id: {AccessToken.CurrentAccessToken.UserId}");
			FB.LogOut();
			SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
			Events.Instance.Raise(new TransactionErrorEvent());
		}
		else if (transactionResult.StatusCode == 204)
		{
			FinishFacebookLogin(onSuccessCallback);
		}
		else
		{
			// Template for DeserializeAnonymousType: the body is read as an inventory map from
			// string to int plus highestLevel as a string.
			var defaultCase = new { inventory = new Dictionary<string, int>(), highestLevel = String.Empty };
			var transactionData = JsonConvert.DeserializeAnonymousType(transactionResult.Data, defaultCase);

			int serverHighestLevel = 0;
			// An empty or non-numeric highestLevel leaves 0; for example "12" gives 12 and ""
			// gives 0.
			Int32.TryParse(transactionData.highestLevel, out serverHighestLevel);

			SingletonGameObject<UIManager>.Instance.OpenPopup<OverwritePlayerProgressController>().Init(serverHighestLevel, transactionData.inventory, (confirm) =>
			{
				if (confirm)
				{
					FinishFacebookLogin(onSuccessCallback);
				}
				else
				{
					FB.LogOut();
					SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
				}
			}
			);
		}
	}

	/// <summary>
	/// The calls run in order. The first credentials call completes for the current identity before
	/// the Facebook token is added. The second call then gets credentials with that login, which
	/// can replace the identity and fire HandleIdentityChanged. Facebook data is requested only
	/// after the second call succeeds, and onSuccessCallback runs last.
	/// </summary>
	private void FinishFacebookLogin(Action onSuccessCallback)
	{
		GetCognitoCredentialsAsync((c) =>
		{
			cognitoProvider.AddLogin("graph.facebook.com", AccessToken.CurrentAccessToken.TokenString);
			GetCognitoCredentialsAsync((credentials) =>
			{
				RequestFacebookData();

				if (onSuccessCallback != null)
					onSuccessCallback();
			});
		});
	}

	/// <summary>
	/// The Graph request asks for profile fields, birthday, email, a 100x100 picture and friends
	/// with their pictures; HandleFBAPIResponse handles the reply.
	/// </summary>
	private void RequestFacebookData()
	{
		if (!FB.IsLoggedIn)
		{
			AnalyticsService.Instance.SetDeviceProperty("facebook_connected", false);
			return;
		}

		CymetecPlatform.Instance.SetProfileFacebookId(Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
		FB.API("/me?fields=about,first_name,last_name,birthday,gender,email,picture.width(100).height(100),friends.fields(name,id,picture.width(100).height(100))", HttpMethod.GET, HandleFBAPIResponse);
	}

	/// <summary>
	/// Friends are added before the required-field check, so they are kept even when the name or id
	/// is missing. first_name and last_name are joined with a space, e.g. "first" and "last" give
	/// "first last".
	/// </summary>
	private void HandleFBAPIResponse(IGraphResult result)
	{
		if (result.ResultDictionary == null || result.Error != null)
		{
			DebugLog.LogError("FB get me/ FAILED!!!");
			SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
			return;
		}

		AnalyticsService.Instance.SetDeviceProperty("facebook_connected", true);
		SingletonGameObject<SocialManager>.Instance.AddFriends(FacebookUtils.DeserializeJSONFriends(result.RawResult, FacebookUtils.FRIENDS_WITH_APP));

		IDictionary<string, object> resultDictionary = result.ResultDictionary;
		if (!resultDictionary.ContainsKey("first_name") || !resultDictionary.ContainsKey("last_name") || !resultDictionary.ContainsKey("id"))
		{
			DebugLog.LogError("HandleFBAPIResponse requires a minumum of first_name, last_name, and id but one or more of these fields are missing!");
			SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
			return;
		}

		// Store the player's name and fb id for future ease of access
		string firstName = resultDictionary["first_name"].ToString();
		string lastName = resultDictionary["last_name"].ToString();
		string facebookId = resultDictionary["id"].ToString();
		string fullName = string.Format("{0} {1}", firstName, lastName);

		SingletonGameObject<SocialManager>.Instance.PlayerName = fullName;
		SingletonGameObject<SocialManager>.Instance.FacebookId = facebookId;
		// Runs before the analytics block, whose exceptions (for example a birthday part that is
		// not a number) are caught and only logged.
		SendFacebookData();

		// Track analytics data
		try
		{
			int bdayYear = 0;
			int bdayMonth = 0;
			int bdayDay = 0;
			if (resultDictionary.ContainsKey("birthday"))
			{
				// The birthday is read as month/day/year; for example, "04/15/1990" gives year
				// 1990, month 4, day 15, and "04/15" leaves the year 0.
				var birthdayStrings = resultDictionary["birthday"].ToString().Split('/');
				if (birthdayStrings.Length > 2)
					bdayYear = Int32.Parse(birthdayStrings[2]);
				bdayMonth = Int32.Parse(birthdayStrings[0]);
				bdayDay = Int32.Parse(birthdayStrings[1]);
			}

			string email = string.Empty, gender = string.Empty;
			Utilities.TryGetValue(resultDictionary, "email", out email);
			Utilities.TryGetValue(resultDictionary, "gender", out gender);

			// Any gender other than exactly "male" or "female", including a missing one, is logged
			// and sent as Unknown.
			CymetecPlatformEnums.Gender cymetecGender = CymetecPlatformEnums.Gender.Unknown;
			switch (gender)
			{
				case "male": cymetecGender = CymetecPlatformEnums.Gender.Male; break;
				case "female": cymetecGender = CymetecPlatformEnums.Gender.Female; break;

				default: DebugLog.LogError($"Unknown gender: {gender}"); break;
			}

			CymetecPlatform.Instance.TrackConnect("Facebook", firstName, lastName, cymetecGender, bdayYear, bdayMonth, bdayDay, facebookId, email);
		}
		catch (Exception e)
		{
			DebugLog.LogError($"Exception tracking facebook data connection: {e.Message}");
		}
	}

	/// <summary>
	/// Needs an identity and a stored Facebook id. Each Friends entry is cast to a dictionary and
	/// only its id is sent, together with the player name and Facebook id. Only a successful reply
	/// sets IsFacebookLoggedIn and raises FBLoginRequestComplete.
	/// </summary>
	private void SendFacebookData()
	{
		if (!Authenticated || string.IsNullOrEmpty(SingletonGameObject<SocialManager>.Instance.FacebookId))
		{
			DebugLog.LogError($"Not authenticated, or no FacebookId in SendFacebookData [{Authenticated}] : {SingletonGameObject<SocialManager>.Instance.FacebookId}");
			return;
		}

		List<string> fbFriends = new List<string>();
		foreach (Dictionary<string, object> friend in SingletonGameObject<SocialManager>.Instance.Friends)
		{
			fbFriends.Add(friend["id"].ToString());
		}

		string playerName = SingletonGameObject<SocialManager>.Instance.PlayerName;
		string playerFbId = SingletonGameObject<SocialManager>.Instance.FacebookId;
		SingletonGameObject<PlayerTransactionManager>.Instance.SendFacebookData(playerName, playerFbId, fbFriends, (result) =>
		{
			if (!result.Successful)
			{
				DebugLog.LogError($"Submitting FB Data to player service failed: {result.ToString()}");
				SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
				Events.Instance.Raise(new TransactionErrorEvent());
			}
			else
			{
				// The processing popup opened during login is closed on success and on failure; a
				// failure also raises a TransactionErrorEvent.
				SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
				IsFacebookLoggedIn = true;
				Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.FBLoginRequestComplete });
			}
		});
	}

	/// <summary>
	/// The Facebook login is removed from the provider before ClearCredentials drops credentials
	/// and the cached identity id. The following identity request therefore carries no logins, and
	/// the application restarts whatever its result.
	/// </summary>
	public void FacebookLogout()
	{
		SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ProcessingPopupController>();
		SingletonGameObject<UIManager>.Instance.OpenPopup<ProcessingPopupController>().Init();

		IsFacebookLoggedIn = false;
		FB.LogOut();

		cognitoProvider.RemoveLogin("graph.facebook.com");
		ClearCredentials();

		CymetecPlatform.Instance.RemoveProfileFacebookId();
		AnalyticsService.Instance.SetDeviceProperty("facebook_connected", false);

		SingletonGameObject<SocialManager>.Instance.OnFacebookLogout();
		cognitoProvider.GetIdentityIdAsync((AmazonCognitoIdentityResult<string> result) =>
		{
			SingletonGameObject<GameManager>.Instance.RestartApplication();
		});
	}

}
