/*
 * Switches the members tab between three views, the member list, one member and the guild editor,
 * by activating one container and hiding the other two. Each panel's Init runs after its container
 * is active; GuildMemberPanel's listener, removed in OnDisable, is added back by that Init.
 */
using UnityEngine;
using EvtaTix.TransactionServer;

public class GuildMembersTab : WidgetController {
	[SerializeField]
	private GameObject _membersContainer;
	[SerializeField]
	private GameObject _memberContainer;
	[SerializeField]
	private GameObject _editContainer;
	[SerializeField]
	private GuildMembersPanel _members;
	[SerializeField]
	private GuildMemberPanel _member;
	[SerializeField]
	private GuildEditPanel _edit;

	/// <summary>
	/// Same as ShowMember, with the member taken from the clicked row.
	/// </summary>
	public void OnMemberClick( GuildMemberItemComponent item ) {
		_membersContainer.SetActive( false );
		_memberContainer.SetActive( true );
		_editContainer.SetActive( false );

		_member.Init( item.GuildMember );
	}

	public void ShowMember( GuildMember member ) {
		_membersContainer.SetActive( false );
		_memberContainer.SetActive( true );
		_editContainer.SetActive( false );

		_member.Init( member );
	}

	/// <summary>
	/// Back to the list; GuildMemberPanel calls this after a member is removed.
	/// </summary>
	public void OnSetDefault() {
		_membersContainer.SetActive( true );
		_memberContainer.SetActive( false );
		_editContainer.SetActive( false );

		_members.Init();
	}

	public void OnEditClick() {
		_membersContainer.SetActive( false );
		_memberContainer.SetActive( false );
		_editContainer.SetActive( true );

		_edit.Init();
	}

	/// <summary>
	/// The list view counts as default.
	/// </summary>
	public bool IsDefault() {
		return _membersContainer.activeSelf;
	}
}
