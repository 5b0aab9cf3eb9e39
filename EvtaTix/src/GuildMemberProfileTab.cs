/*
 * Shows the local player's own guild profile and lets them edit their description. Init hides the
 * content, subscribes once to GuildMembersRankEvent and asks GuildManager for member data. When
 * the event arrives the handler unsubscribes, shows the content and fills it from
 * PlayerPersistenceManager's guild member, with the rank taken from GuildManager's member list.
 * OnUpdateDescription checks the trimmed text and either marks the backing with the error color or
 * restores the saved color and sends the new text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using EvtaTix.TransactionServer;

public class GuildMemberProfileTab : WidgetController {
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
	private InputField _description;
	[SerializeField]
	private Image _descriptionBacking;
	[SerializeField]
	private Text _region;
	[SerializeField]
	private Image _vehicle;
	[SerializeField]
	private GameObject _contentContainer;
	/// <summary>
	/// The backing's starting color, saved in Init so a later error color can be undone.
	/// </summary>
	Color32 _descriptionBackingColor;
	RegionDataManager _regionDataMgr;

	public override void Init() {
		Events.Instance.AddListener<GuildMembersRankEvent>( OnGuildMembersRankEvent );
		_regionDataMgr = GameManager.Instance.RegionDataManager;
		_descriptionBackingColor = _descriptionBacking.color;
		// Hidden until the rank event arrives, so no empty fields show.
		_contentContainer.SetActive( false );

		base.Init();

		// The fetch comes after the listener is added so its reply event is caught.
		GameManager.Instance.GuildManager.FetchGuildMemberEventItemCount();
	}

	void OnGuildMembersRankEvent( GuildMembersRankEvent msg ) {
		// One-shot: later rank events don't redraw this tab until Init subscribes again.
		Events.Instance.RemoveListener<GuildMembersRankEvent>( OnGuildMembersRankEvent );

		_contentContainer.SetActive( true );

		_name.text = PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.PlayerName;
		_role.text = ScriptLocalization.Get( GuildManager.GUILD_ROLE_PREFIX + PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.Role );
		_vehicle.sprite = VehicleUtilities.GetIcon( PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.Vehicle );
		if ( !string.IsNullOrEmpty( PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.FacebookID ) ) {
			SocialManager.Instance.GetFriendTexture( PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.FacebookID,
			                                        ( Texture2D texture ) => {
				// The texture can arrive after the tab is destroyed; Unity's null comparison is
				// true for a destroyed Image.
				if ( _icon == null ) {
					return;
				}
				_icon.sprite = Sprite.Create( texture,
				                             new Rect( 0, 0, texture.width, texture.height ),
				                             new Vector2( 0.5f, 0.5f ) );
			} );
		}
		GuildUtils.SetFrame( PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.Role, _roleFrames );

		// With no completed level, the first unlocked incomplete marker of the default region is
		// shown; the as cast gives null if that marker is another type.
		LevelMarkerData markerData = _regionDataMgr.GetHighestCompletedLevel();
		if ( markerData == null ) {
			markerData = _regionDataMgr.GetDataById( EvtaTix.Constants.Constants.DefaultRegionId ).GetHighestIncompleteUnlockedMarker() as LevelMarkerData;
		}
		_progress.text = ScriptLocalization.Get( "Level" ) + " " + markerData.DisplayNumber.ToString();
		_description.text = string.IsNullOrEmpty( PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.Description ) ?
		string.Empty : PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.Description;
		// The region shown is the player's current region.
		_region.text = ScriptLocalization.Get( PlayerPersistenceManager.Instance.CurrentRegion.Name );

		// Matched by the player's UserId; the player must be in GuildManager's list for the rank
		// to be read.
		GuildMember member = GameManager.Instance.GuildManager.GuildMembers.Find( m => { return m.UserId == PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.UserId; } );
		_rank.text = member.Rank.ToString();
	}

	public void OnUpdateDescription() {
		// Trimmed before both the language check and the upload, so surrounding whitespace is
		// never sent.
		string newDesc = _description.text.Trim();
		if ( GuildUtils.HasBadLanguage( newDesc ) ) {
			GuildUtils.SetBackingColor( _descriptionBacking, GuildUtils.ErrorColor );
			return;
		}

		GuildUtils.SetBackingColor( _descriptionBacking, _descriptionBackingColor );
		GameManager.Instance.GuildManager.UpdateMemberDescription( newDesc );
	}

	public override void OnDestroy() {
		// Removed here as well in case the rank event never arrived.
		Events.Instance.RemoveListener<GuildMembersRankEvent>( OnGuildMembersRankEvent );
		base.OnDestroy();
	}
}
