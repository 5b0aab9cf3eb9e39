/*
 * Fills one guild row in a list from a GuildItemDescription, copying rank, icon, name, size and
 * language text and keeping the guild's ID; a null description blanks every field and the ID.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuildItemComponent : ListViewItem, IResizableItem 
{
	[SerializeField]
	private Text _rank;
	
	[SerializeField]
    private Image _icon;
	
	[SerializeField]
    private Text _name;
	
	[SerializeField]
    private Text _size;
	
	[SerializeField]
    private Text _language;

	/// <summary>
	/// Holds the ID from the last description passed to SetData, or empty after a null one.
	/// </summary>
	public string GuildID;
	
	public bool SetNativeSize = true;
	
	public GameObject[] ObjectsToResize
	{
		// The icon's parent is listed rather than the icon itself, alongside the three text
		// fields.
		get { return new GameObject[]{ Icon.transform.parent.gameObject, Name.gameObject, Size.gameObject, Language.gameObject }; }
	}
	
	public Text Rank 
	{
		get { return _rank; }
	}
	
	public Image Icon 
	{
		get { return _icon; }
	}
	
	public Text Name 
	{
		get { return _name; }
	}
	
	public Text Size 
	{
		get { return _size; }
	}
	
	public Text Language 
	{
		get { return _language; }
	}
	
	public void SetData(GuildItemDescription item) 
	{
		if (item == null) 
		{
			Rank.text = string.Empty;
			Icon.sprite = null;
			Name.text = string.Empty;
			Size.text = string.Empty;
			Language.text = string.Empty;
			GuildID = string.Empty;
		}
		else 
		{	
			Rank.text = item.Rank;
			Icon.sprite = item.Icon;
			Name.text = item.Name;
			Size.text = item.Size;
			Language.text = item.Language;
			GuildID = item.GuildID;
		}
			
		// Native size comes from the sprite just assigned, so this has to follow the branch above.
		if (SetNativeSize) 
		{  
			Icon.SetNativeSize();
		}
		Icon.color = Icon.sprite == null ? Color.clear : Color.white;
	}
}
