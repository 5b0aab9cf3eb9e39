using UnityEngine;

/// <summary>
/// Data for one icon row; IsSelected drives both the toggle and whether it can be clicked.
/// </summary>
[System.Serializable]
public class GuildIconItemDescription 
{
	[SerializeField]
	public Sprite Icon;
	
	[SerializeField]
    public string Name;
	
	[SerializeField]
    public bool IsSelected;
}
