/*
 * Data for one event quest row; State picks its ending widget: Incomplete shows a progress bar,
 * Claimable a claim button, Checkmark a checkmark.
 */
using UnityEngine;

[System.Serializable]
public class GuildRewardItemDescription 
{
	public enum RewardState
    {
		Incomplete,
		Claimable,
		Checkmark
	}

	[SerializeField]
    public string Description;

	[SerializeField]
	public Sprite Icon;
	
	[SerializeField]
    public int Progress;
	
	[SerializeField]
    public int Total;

	[SerializeField]
	public string GuildID;
	
	[SerializeField]
	public string QuestID;
	
	[SerializeField]
	public RewardState State;
}
