/*
 * Shows a level's friend leaderboard inside a widget. Init(int) stores the level and hides both
 * buttons. Init() then either shows a login prompt, when Facebook isn't logged in, or starts a
 * fetch. A fetch subscribes to LeaderboardUpdatedEvent and asks LeaderboardManager for that level.
 * The handler unsubscribes once its level arrives, then adds up to ten LeaderboardComponent rows
 * under _content, or shows the invite button when the list is empty. Logging in from the prompt
 * raises an AuthEvent request and fetches after the completion event comes back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UIWidgets;
using I2.Loc;

// Generic component for displaying a player score and facebook profile picture
public class LeaderboardWidget : WidgetController
{
    [SerializeField]
    private GameObject _content;

    [SerializeField]
    private Text _message;

    [SerializeField]
    private Button _loginButton;

    [SerializeField]
    private Button _inviteButton;

    private int _levelId;

    public override void Init()
    {
        if (!SingletonGameObject<GameManager>.Instance.AuthManager.IsFacebookLoggedIn)
        {
            _loginButton.gameObject.SetActive(true);
            _message.text = ScriptLocalization.Get("FBLogin_Leaderboard");
            base.Init();
            return;
        }

        FetchLeaderboard();

        base.Init();
    }

    /// <summary>
    /// Entry point with a level: _levelId must be set before Init() runs, because FetchLeaderboard
    /// requests that level and the handler later reads it.
    /// </summary>
    public void Init(int levelId)
    {
        _levelId = levelId;

        // Registering both buttons lets DisableInteraction turn them off together.
        RegisterInteractableElements(new Selectable[] { _loginButton, _inviteButton });

        _loginButton.gameObject.SetActive(false);
        _inviteButton.gameObject.SetActive(false);

        Init();
    }

    private void FetchLeaderboard()
    {
        _loginButton.gameObject.SetActive(false);
        _inviteButton.gameObject.SetActive(false);

        _message.text = ScriptLocalization.Get("Leaderboard_Loading");
        // Subscribing before the request means an update raised during the FetchLeaderboard call
        // is still received.
        Events.Instance.AddListener<LeaderboardUpdatedEvent>(OnLeaderboardUpdated);
        SingletonGameObject<GameManager>.Instance.LeaderboardManager.FetchLeaderboard(_levelId);
    }

    private void OnLeaderboardUpdated(LeaderboardUpdatedEvent msg)
    {
        // Updates for other levels are ignored, and the listener stays registered until this
        // level's update arrives.
        if (msg.LevelId != _levelId)
        {
            return;
        }
        Events.Instance.RemoveListener<LeaderboardUpdatedEvent>(OnLeaderboardUpdated);

        _message.text = string.Empty;

        List<LeaderboardManager.LeaderboardElement> elements = SingletonGameObject<GameManager>.Instance.LeaderboardManager.Leaderboard[_levelId];

        if (elements.Count == 0)
        {
            _inviteButton.gameObject.SetActive(true);

            _message.text = ScriptLocalization.Get("FB_FriendInvite_NoFriends_Leaderboard");
            return;
        }

        for (int i = 0; i < elements.Count; ++i)
        {
            // Caps the list at ten rows; entries skipped for blank names still use up one of the
            // ten positions.
            if (i >= 10)
            {
                break;
            }

            string[] splitName = elements[i].PlayerName.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (splitName.Length == 0)
            {
                continue;
            }

            // Takes the first word plus the first letter of the last word: "A B Cde" becomes "A
            // C", and a one-word name "Sam" becomes "Sam S".
            string formattedName = splitName[0] + " " + splitName[splitName.Length - 1].Substring(0, 1);
            SingletonGameObject<UIManager>.Instance.AddComponent<LeaderboardComponent>(_content).Init(
                formattedName,
                elements[i].Score,
                elements[i].Ordinal, 
                elements[i].FacebookId);
        }
    }

    public void OnLoginRequest()
    {
        Events.Instance.AddListener<AuthEvent>(OnLogin);
        Events.Instance.Raise(new AuthEvent() { EventType = AuthEvent.Type.FBLoginRequested });
    }

    public void OnInviteRequest()
    {
        SingletonGameObject<SocialManager>.Instance.InviteFriends();
    }

    private void OnLogin(AuthEvent msg)
    {
        if (msg.EventType != AuthEvent.Type.FBLoginRequestComplete)
        {
            return;
        }

        Events.Instance.RemoveListener<AuthEvent>(OnLogin);

        FetchLeaderboard();
    }

    public void DisableInteraction()
    {
        SetInteractablesEnabled(false);
    }

    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<LeaderboardUpdatedEvent>(OnLeaderboardUpdated);
        Events.Instance.RemoveListener<AuthEvent>(OnLogin);
        base.OnDestroy();
    }
}
