/*
 * Shows the guild's description, its members and its applicants, with invite and approval controls
 * for admins. Init subscribes to GuildSetEvent and refreshes; Refresh subscribes once to
 * GuildMembersRankEvent and requests member data. OnMemberDataReceived then merges GuildManager's
 * members into the two list views by UserId: existing rows are updated in place and new rows get
 * their Facebook icons later. Approving an applicant promotes them one role step and waits for
 * GuildMemberRoleEvent to add them as a member; rejecting kicks them and drops them from
 * GuildManager's list at once.
 */
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.TransactionServer;
using System;
using System.Collections.Generic;
using System.Linq;

public class GuildMembersPanel : InteractableUIElement {
	[SerializeField]
	private GuildMemberListView _guildMemberListView;
	[SerializeField]
	private GuildApplicantListView _guildApplicantListView;
	[SerializeField]
	private Text _description;
	[SerializeField]
	private GameObject _approvalElement;
	[SerializeField]
	private GameObject _inviteElement;
	[SerializeField]
	private Button _inviteButton;

	public override void Init() {
		Events.Instance.AddListener<GuildSetEvent>( OnGuildSetEvent );
		// Refresh runs before the HasInitialized check, so every Init redraws.
		Refresh();

		if ( HasInitialized ) {
			return;
		}

		base.Init();
	}

	public override void Refresh() {
		// One-shot listener; each Refresh adds it again before fetching.
		Events.Instance.AddListener<GuildMembersRankEvent>( OnMemberDataReceived );

		// Stays hidden until the member data shows that there are applicants.
		_approvalElement.SetActive( false );
		_description.text = PlayerPersistenceManager.Instance.PlayerGuild.Guild.Description;
		_inviteElement.SetActive( GuildUtils.IAmGuildAdmin() );
		GameManager.Instance.GuildManager.FetchGuildMemberEventItemCount();
		base.Refresh();
	}

	void OnMemberDataReceived( GuildMembersRankEvent msg ) {
		Events.Instance.RemoveListener<GuildMembersRankEvent>( OnMemberDataReceived );

		// Applicants are members whose role marks them as such; count is taken over the whole
		// list.
		int count = GameManager.Instance.GuildManager.GuildMembers.Count( ( GuildMember item ) => { return GuildUtils.IsApplicant( item ); } );
		_approvalElement.SetActive( count > 0 && GuildUtils.IAmGuildAdmin() );

		// Scores show only for an event of the server; without one the rows have none.
		GuildEvent guildEvent = GameManager.Instance.GuildManager.GetCurrentGuildEvent();
		bool showScores = guildEvent != null && !guildEvent.IsOfflineEvent;

		foreach ( GuildMember member in GameManager.Instance.GuildManager.GuildMembers ) {
			// When count is 0, no member is an applicant, so every member goes to the member list.
			if ( count > 0 && GuildUtils.IsApplicant( member ) ) {
				// Rows are looked up by UserId so repeated refreshes update rows instead of adding
				// duplicates.
				GuildMemberItemDescription applicant = _guildApplicantListView.DataSource.Find( t => t.GuildMember.UserId == member.UserId );
				if ( applicant != null ) {
					applicant.GuildMember = member;
					_guildApplicantListView.UpdateItems();
				} else {
                    applicant = new GuildMemberItemDescription();
                    applicant.GuildMember = member;
                    if ( !string.IsNullOrEmpty( member.FacebookID ) ) {
    					SocialManager.Instance.GetFriendTexture( member.FacebookID,
    					                                        ( Texture2D texture ) => {
                            // The icon arrives later; UpdateItems redraws the row that now holds
                            // it.
                            applicant.Icon = Sprite.Create( texture,
                                    new Rect( 0, 0, texture.width, texture.height ),
                                    new Vector2( 0.5f, 0.5f ) );
                            _guildApplicantListView.UpdateItems();
    					} );
    				}
					_guildApplicantListView.Add( applicant );
                }
			} else {
                GuildMemberItemDescription memberItem = _guildMemberListView.DataSource.Find( t => t.GuildMember.UserId == member.UserId );
				if ( memberItem != null ) {
					memberItem.GuildMember = member;
					_guildMemberListView.UpdateItems();
				} else {
					memberItem = new GuildMemberItemDescription();
					memberItem.GuildMember = member;
					// ShowScores and ScoreIcon are set only when a row is created; rows that are
					// updated keep their earlier values.
					memberItem.ShowScores = showScores;
					// With scores shown, a new row gets the current event's region token sprite
					// as its score icon.
					if ( showScores ) {
						RegionData regionData = GameManager.Instance.RegionDataManager.GetDataById( guildEvent.RegionID );
						memberItem.ScoreIcon = ContentManager.Instance.GetSprite( regionData.EventTokenId );
					}
					if ( !string.IsNullOrEmpty( member.FacebookID ) ) {
						SocialManager.Instance.GetFriendTexture( member.FacebookID,
																( Texture2D texture ) => {
							memberItem.Icon = Sprite.Create( texture,
															new Rect( 0, 0, texture.width, texture.height ),
															new Vector2( 0.5f, 0.5f ) );
							_guildMemberListView.UpdateItems();
						} );
					}
					_guildMemberListView.Add( memberItem );
                }
			}
		}

		// Only the member list is sorted, with the list view's own comparison.
		_guildMemberListView.DataSource.Sort( _guildMemberListView.ItemsComparison );
	}

	public void OnInviteClick() {
		UIManager.Instance.OpenPopup<MFSController>().Init( RequestType.GuildInvite );
	}

	public void OnYesClick( GuildApplicantItemComponent item ) {
		GuildRole role = ( GuildRole )Enum.Parse( typeof( GuildRole ), item.GuildMember.Role );
		// Approval is a promotion, one step toward the enum's start as in GuildMemberPanel.
		if ( !GuildUtils.IsPromotable( role ) ) {
			return;
		}

		// Subscribed before the request so its reply is caught.
		Events.Instance.AddListener<GuildMemberRoleEvent>( OnGuildMemberRole );
		string resultRole = Enum.GetName( typeof( GuildRole ), ( GuildRole )( ( int )role - 1 ) );
		GameManager.Instance.GuildManager.ChangeGuildMemberRole( item.GuildMember.UserId, resultRole );
		// The applicant row goes at once, without waiting for the reply.
		RemoveApplicant( item.GuildMember.UserId );
	}

	public void OnNoClick( GuildApplicantItemComponent item ) {
		// Rejection doesn't wait for a reply: the member leaves GuildManager's list and the
		// applicant row right away.
		GameManager.Instance.GuildManager.KickFromGuild( item.GuildMember.UserId );
		GameManager.Instance.GuildManager.GuildMembers.Remove( item.GuildMember );
		RemoveApplicant( item.GuildMember.UserId );
	}

	void OnGuildMemberRole( GuildMemberRoleEvent msg ) {
		Events.Instance.RemoveListener<GuildMemberRoleEvent>( OnGuildMemberRole );

		// A reply without a member is ignored here.
		if ( msg.GuildMember == null ) {
			return;
		}

		GuildMember found = GameManager.Instance.GuildManager.GuildMembers.Find( obj => { return obj.UserId == msg.GuildMember.UserId; } );
		if ( found == null ) {
			return;
		}
		// The old object is replaced by the one in the reply, which then gets a new row in the
		// member list.
		GameManager.Instance.GuildManager.GuildMembers.Remove( found );
		GameManager.Instance.GuildManager.GuildMembers.Add( msg.GuildMember );
		AddMember( msg.GuildMember );
	}

	void RemoveApplicant( string applicantId ) {
		GuildMemberItemDescription applicant = _guildApplicantListView.DataSource.Find( obj => { return obj.GuildMember.UserId == applicantId; } );
		if ( applicant == null ) {
			return;
		}

		_guildApplicantListView.Remove( applicant );
		// The approval element hides once the last applicant row is gone.
		if ( _guildApplicantListView.DataSource.Count == 0 ) {
			_approvalElement.SetActive( false );
        }
	}

	/// <summary>
	/// Builds a row as the new-member branch of OnMemberDataReceived does; the list isn't re-sorted
	/// after the add.
	/// </summary>
	void AddMember( GuildMember member ) {
		GuildMemberItemDescription memberItem = new GuildMemberItemDescription();
		memberItem.GuildMember = member;
		// Its score and token show as on the other rows: for an event of the server.
		GuildEvent guildEvent = GameManager.Instance.GuildManager.GetCurrentGuildEvent();
		memberItem.ShowScores = guildEvent != null && !guildEvent.IsOfflineEvent;
		if ( memberItem.ShowScores ) {
			memberItem.ScoreIcon = ContentManager.Instance.GetSprite( GameManager.Instance.RegionDataManager.GetDataById( guildEvent.RegionID ).EventTokenId );
		}
		if ( !string.IsNullOrEmpty( member.FacebookID ) ) {
			SocialManager.Instance.GetFriendTexture( member.FacebookID,
													( Texture2D texture ) => {
				memberItem.Icon = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ) );
				_guildMemberListView.UpdateItems();
			} );
		}
		_guildMemberListView.Add( memberItem );
	}

	void ClearMembers() {
		// Each view is cleared only when it has rows.
		if ( _guildApplicantListView.DataSource.Count > 0 ) {
			_guildApplicantListView.Clear();
		}

		if ( _guildMemberListView.DataSource.Count > 0 ) {
			_guildMemberListView.Clear();
		}
	}

	void OnGuildSetEvent( GuildSetEvent msg ) {
		// Applicant visibility uses the current applicant rows, since the viewer's admin status
		// may have changed.
		_approvalElement.SetActive( GuildUtils.IAmGuildAdmin() && _guildApplicantListView.DataSource.Count > 0 );
		_inviteElement.SetActive( GuildUtils.IAmGuildAdmin() );
	}

	public override void OnDestroy() {
		Events.Instance.RemoveListener<GuildSetEvent>( OnGuildSetEvent );
		Events.Instance.RemoveListener<GuildMembersRankEvent>( OnMemberDataReceived );
		Events.Instance.RemoveListener<GuildMemberRoleEvent>( OnGuildMemberRole );

		// All three listeners are removed and both list views emptied.
		ClearMembers();

		base.OnDestroy();
	}
}
