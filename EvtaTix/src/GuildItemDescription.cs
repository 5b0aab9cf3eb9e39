/*
 * Serializable data for one guild list row; rank, size and language arrive as ready-made strings
 * for display.
 */
using UnityEngine;

[System.Serializable]
public class GuildItemDescription 
{
    [SerializeField]
	public string Rank;
	
	[SerializeField]
	public Sprite Icon;
	
	[SerializeField]
    public string Name;
	
	[SerializeField]
	public string Size;
	
	[SerializeField]
	public string Language;
	
	[SerializeField]
	public string GuildID;
}
