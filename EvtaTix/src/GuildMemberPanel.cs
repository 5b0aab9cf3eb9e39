/*
 * Shows one guild member's details and, for guild admins, buttons to promote, demote, kick or hand
 * over leadership. Init stores the member, draws it through Refresh and SetData, and listens for
 * GuildSetEvent so a change to the viewer's own role redraws the buttons. Each admin action opens
 * a confirmation popup whose confirm callback subscribes once to GuildMemberRoleEvent and sends
 * the request to GuildManager. OnGuildMemberRole then either closes the panel when the reply has
 * no member, or merges the reply into GuildManager's list and redraws. _currentMember is the state
 * all of these share.
 */
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.TransactionServer;
using I2.Loc;
using System;

public class GuildMemberPanel : InteractableUIElement {
	[SerializeField]
	private Image _icon;
	[SerializeField]
	private Text _name;
	[SerializeField]
	private Text _role;
	[SerializeField]
	private Text _rank;
	[SerializeField]
	private Text _progress;
	[SerializeField]
	private Image[] _roleFrames;
	[SerializeField]
	private Text _description;
	[SerializeField]
	private Image _vehicle;
	[SerializeField]
	private Text _region;
	[SerializeField]
	private Button _message;
	[SerializeField]
	private GameObject _adminButtonsGroup;
	[SerializeField]
	private Button _promote;
	[SerializeField]
	private Button _promoteToLeader;
	[SerializeField]
	private Button _demote;
	[SerializeField]
	private Button _kick;

	/// <summary>
	/// SetData reads this without a null check, so Refresh and the GuildSetEvent handler need it
	/// set; it becomes null after a removal and when a message is opened.
	/// </summary>
	GuildMember _currentMember;
	/// <summary>
	/// Localization keys for the confirmation popup texts, one per admin action.
	/// </summary>
	private static string KICK_KEY = "Club_Kick_Confirm";
	private static string PROMOTE_KEY = "Club_Promote_Confirm";
	private static string DEMOTE_KEY = "Club_Demote_Confirm";
	private static string MAKE_LEADER_KEY = "Club_Promote_Leader_Confirm";

	/// <summary>
	/// The member is stored and drawn and the GuildSetEvent listener added on every call, as
	/// OnDisable removes it (the bus keeps one copy, so reuse does not stack listeners); base Init
	/// runs only on the first call.
	/// </summary>
	public void Init( GuildMember member ) {
		_currentMember = member;
		Refresh();
		Events.Instance.AddListener<GuildSetEvent>( OnGuildSetEvent );

		if ( HasInitialized ) {
			return;
		}

		Init();
	}

	public override void Refresh() {
		SetData( _currentMember );
		base.Refresh();
	}

	/// <summary>
	/// The text fields come from the argument, but the role, message and admin checks read
	/// _currentMember, so callers pass _currentMember, as Refresh does.
	/// </summary>
	void SetData( GuildMember member ) {
		_name.text = member.PlayerName;
		// The role's string name is appended to GUILD_ROLE_PREFIX to form the localization key.
		_role.text = ScriptLocalization.Get( GuildManager.GUILD_ROLE_PREFIX + member.Role );
		_rank.text = member.Rank.ToString();
		_vehicle.sprite = VehicleUtilities.GetIcon( member.Vehicle );
		// No picture until this member's arrives, so a reused panel shows no one else's.
		_icon.sprite = null;
		if ( !string.IsNullOrEmpty( member.FacebookID ) ) {
			SocialManager.Instance.GetFriendTexture( member.FacebookID,
			                                        ( Texture2D texture ) => {
				_icon.sprite = Sprite.Create( texture,
				                             new Rect( 0, 0, texture.width, texture.height ),
				                             new Vector2( 0.5f, 0.5f ) );
			} );
		}
		GuildUtils.SetFrame( member.Role, _roleFrames );

		RegionData regionData;
		LevelMarkerData markerData;
		// HighestLevel is a string; int.Parse throws on an empty or non-numeric value.
		GameManager.Instance.RegionDataManager.GetRegionAndMarkerDataForLevelId( int.Parse( member.HighestLevel ), out regionData, out markerData );
		// A member who has won no level yet has no marker: "??" as the applicant rows show.
		_progress.text = ScriptLocalization.Get( "Level" ) + " " + ( markerData != null ? markerData.DisplayNumber.ToString() : "??" );
		_region.text = regionData != null ? ScriptLocalization.Get( regionData.Name ) : "??";

		_description.text = member.Description;

		// The role string must match a GuildRole name, or Enum.Parse throws ArgumentException.
		GuildRole currentMemberRole = ( GuildRole )Enum.Parse( typeof( GuildRole ), _currentMember.Role );
		// There is no message button on the viewer's own row or on an applicant's.
		if ( _currentMember.UserId == GameManager.Instance.AuthManager.IdentityId || GuildUtils.IsApplicant( _currentMember ) ) {
			_message.gameObject.SetActive( false );
		} else {
			_message.gameObject.SetActive( true );
		}

		// Inside this branch the viewer is already an admin, so each IAmGuildAdmin below is true
		// and only the role tests decide.
		_adminButtonsGroup.SetActive( GuildUtils.IAmGuildAdmin() );
		if ( _adminButtonsGroup.activeSelf ) {
			_promote.gameObject.SetActive( GuildUtils.IAmGuildAdmin() && GuildUtils.IsPromotable( currentMemberRole ) );
			_demote.gameObject.SetActive( GuildUtils.IAmGuildAdmin() && GuildUtils.IsDemotable( currentMemberRole ) );
			_kick.gameObject.SetActive( GuildUtils.IAmGuildAdmin() && GuildUtils.IsKickable( _currentMember ) );
			// Leadership can be handed over only by the current leader and only to a member who
			// isn't leader.
			_promoteToLeader.gameObject.SetActive( currentMemberRole != GuildRole.LEADER && GuildUtils.IAmGuildLeader() );
		}
	}

	public void OnPromoteClick() {
		// The popup runs Promote on confirm; the null is its cancel action.
		UIManager.Instance.OpenPopup<ConfirmationPopupController>().Init( ScriptLocalization.Get( PROMOTE_KEY ), Promote, null);
	}

	void Promote() {
		// The role is parsed again at confirm time, so an update that arrived while the popup was
		// open is taken into account.
		GuildRole role = ( GuildRole )Enum.Parse( typeof( GuildRole ), _currentMember.Role );
		if ( !GuildUtils.IsPromotable( role ) ) {
			return;
		}

		// Subscribed before the request so the reply is caught; the handler removes itself on the
		// first event.
		Events.Instance.AddListener<GuildMemberRoleEvent>( OnGuildMemberRole );
		// Promotion moves one step toward the enum's start, so a lower value is a higher role: a
		// role of value 3 becomes 2.
		string resultRole = Enum.GetName( typeof( GuildRole ), ( GuildRole )( ( int )role - 1 ) );
		GameManager.Instance.GuildManager.ChangeGuildMemberRole( _currentMember.UserId, resultRole );
	}

	public void OnDemoteClick() {
		UIManager.Instance.OpenPopup<ConfirmationPopupController>().Init( ScriptLocalization.Get( DEMOTE_KEY ), Demote, null);
	}

	public void Demote() {
		GuildRole role = ( GuildRole )Enum.Parse( typeof( GuildRole ), _currentMember.Role );
		if ( !GuildUtils.IsDemotable( role ) ) {
			return;
		}

		Events.Instance.AddListener<GuildMemberRoleEvent>( OnGuildMemberRole );
		// Demotion is the opposite step: a role of value 2 becomes 3.
		string resultRole = Enum.GetName( typeof( GuildRole ), ( GuildRole )( ( int )role + 1 ) );
		GameManager.Instance.GuildManager.ChangeGuildMemberRole( _currentMember.UserId, resultRole );
	}

	public void OnKickClick() {
		UIManager.Instance.OpenPopup<ConfirmationPopupController>().Init( ScriptLocalization.Get( KICK_KEY ), Kick, null);
	}

	void Kick() {
		// No role check here; IsKickable only controls whether the kick button is shown.
		Events.Instance.AddListener<GuildMemberRoleEvent>( OnGuildMemberRole );
		GameManager.Instance.GuildManager.KickFromGuild( _currentMember.UserId );
	}

	public void OnPassLeaderClick() {
		UIManager.Instance.OpenPopup<ConfirmationPopupController>().Init( ScriptLocalization.Get( MAKE_LEADER_KEY ), PassLeader, null);
	}

	void PassLeader() {
		Events.Instance.AddListener<GuildMemberRoleEvent>( OnGuildMemberRole );
		GameManager.Instance.GuildManager.PromoteGuildMemberToLeader( _currentMember.UserId );
	}

	/// <summary>
	/// One handler for all four actions; it unsubscribes first, so one request gets one reply.
	/// </summary>
	void OnGuildMemberRole( GuildMemberRoleEvent msg ) {
		Events.Instance.RemoveListener<GuildMemberRoleEvent>( OnGuildMemberRole );

		// A reply with no member means the member is no longer in the guild: the stored size drops
		// by one, GuildUpdateEvent is raised and the tab returns to the member list.
		if ( msg.GuildMember == null ) {
			_currentMember = null;
			PlayerPersistenceManager.Instance.PlayerGuild.Guild.Size = PlayerPersistenceManager.Instance.PlayerGuild.Guild.Size - 1;
			Events.Instance.Raise<GuildUpdateEvent>( new GuildUpdateEvent() );
			// The panel has to sit under a GuildMembersTab, or GetComponentInParent returns null.
			GetComponentInParent<GuildMembersTab>().OnSetDefault();
			return;
		}

		// The reply is matched by UserId; if that member isn't in GuildManager's list, nothing is
		// redrawn.
		GuildMember found = GameManager.Instance.GuildManager.GuildMembers.Find( x => x.UserId == msg.GuildMember.UserId );
		if ( found == null ) {
			return;
		}

		// Merged into the existing object so other holders of it see the new data; the list is
		// then re-sorted.
		found.Update( msg.GuildMember );

		GameManager.Instance.GuildManager.SortMembers();

		// Init redraws with the merged member and re-adds the GuildSetEvent listener; base Init is
		// skipped since it has already run.
		Init( found );
	}

	void OnGuildSetEvent( GuildSetEvent msg ) {
		SetData( _currentMember );
	}

	public void OnMessageClick() {
		// Dropped so a role reply that comes after the switch to messaging isn't handled by this
		// panel.
		Events.Instance.RemoveListener<GuildMemberRoleEvent>( OnGuildMemberRole );
		GetComponentInParent<GuildMemberPanelWidget>().OnMessageClick( _currentMember );
		_currentMember = null;
	}

	/// <summary>
	/// GuildSetEvent is removed on disable and added back by the next Init.
	/// </summary>
	public void OnDisable() {
		Events.Instance.RemoveListener<GuildSetEvent>( OnGuildSetEvent );
	}

	public override void OnDestroy() {
		// Both listeners are removed, since a confirmed action may still be waiting for its reply.
		Events.Instance.RemoveListener<GuildSetEvent>( OnGuildSetEvent );
		Events.Instance.RemoveListener<GuildMemberRoleEvent>( OnGuildMemberRole );

		base.OnDestroy();
	}
}
