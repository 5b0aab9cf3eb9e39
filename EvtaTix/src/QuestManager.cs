using System.Collections.Generic;

/// <summary>
/// GameManager's quest list: the quests of the regions unlocked so far that the player has opened
/// (their marker is done) and not claimed yet.
/// </summary>
public class QuestManager
{
    /// <summary>
    /// A new list on every call, built from the current progress; callers may sort it.
    /// </summary>
    public List<CurrentQuest> GetCurrentQuests()
    {
        List<CurrentQuest> quests = new List<CurrentQuest>();
        RegionDataManager regions = SingletonGameObject<GameManager>.Instance.RegionDataManager;
        PlayerPersistenceManager player = SingletonGameObject<PlayerPersistenceManager>.Instance;
        foreach (int regionId in regions.GetEnabledDataIds())
        {
            if (regionId > regions.GetHighestUnlockedRegionId())
            {
                continue;
            }

            RegionData region = regions.GetDataById(regionId);
            foreach (RegionQuestData quest in region.Quests)
            {
                if (!player.HasClaimedQuest(quest.QuestId) && (quest.DependsOnMarkerId == 0 || region.IsMarkerComplete(quest.DependsOnMarkerId)))
                {
                    quests.Add(new CurrentQuest(quest));
                }
            }
        }
        return quests;
    }
}
