/*
 * Shows one selectable icon entry in a list: SetData copies a description's sprite, name and
 * selection into the row, or blanks them when given null.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuildIconItemComponent : ListViewItem, IResizableItem 
{
	[SerializeField]
	private Image _icon;
	
	[SerializeField]
	private Toggle _checkmark;
	
	public bool SetNativeSize = true;
	
	public GameObject[] ObjectsToResize
	{
		get { return new GameObject[]{ Icon.transform.parent.gameObject, Checkmark.gameObject }; }
	}
	
	public string Name
	{
		get;
		private set;
	}
	
	public Image Icon 
	{
		get { return _icon; }
	}
	
	public Toggle Checkmark 
	{
		get { return _checkmark; }
	}
	
	public void SetData(GuildIconItemDescription item) 
	{
		if (item == null) 
		{
			Icon.sprite = null;
			Name = string.Empty;
			Checkmark.isOn = false;
		}
		else 
		{	
			Icon.sprite = item.Icon;
			Name = item.Name;
			Checkmark.isOn = item.IsSelected;
			// A selected entry's toggle stays on and stops taking input; the null branch leaves
			// interactable as it was.
			Checkmark.interactable = !item.IsSelected;
		}
			
		if (SetNativeSize) 
		{  
			Icon.SetNativeSize();
		}
		// With no sprite the image is made clear, so an empty row shows nothing instead of a plain
		// white box.
		Icon.color = Icon.sprite == null ? Color.clear : Color.white;
	}
}
