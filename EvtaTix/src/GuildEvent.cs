/*
 * Client-side guild event model, built either from explicit values or by copying a server-side
 * EvtaTix.TransactionServer.GuildEvent. The copy constructor turns the string region into an int
 * and the end time into a DateTime. It also turns each server quest into an EventQuest that holds
 * its own copy of the requirement inventory, so later edits on either side do not reach the other.
 * HasExpired and IsOfflineEvent are computed on every read, from the expiration time and the event
 * ID.
 */
using System;
using System.Collections.Generic;

public class GuildEvent
{
    #region constructor
    /// <summary>
    /// CurrentLives starts at int.MinValue here, while the copy constructor leaves it at the
    /// default 0.
    /// </summary>
    public GuildEvent(string id, string name, string description, int regionId, DateTime expiration)
    {
        ID = id;
        Name = name;
        Description = description;
        RegionID = regionId;
        ExpirationTime = expiration;

        CurrentLives = int.MinValue;

        UserQuests = new List<EventQuest>();
    }

    public GuildEvent(EvtaTix.TransactionServer.GuildEvent remoteEvent, string name, string description)
    {
        ID = remoteEvent.EventId;
        Name = name;
        Description = description;
        // int.Parse throws FormatException for a non-numeric RegionId and ArgumentNullException
        // for null, so the whole construction fails.
        RegionID = int.Parse(remoteEvent.RegionId);
        ExpirationTime = PlayerClockManager.DateTimeFromMillisFromEpoch(remoteEvent.EndTimeMillis);

        UserQuests = new List<EventQuest>();
        GuildQuests = new List<EventQuest>();
        // A missing quest array yields an empty list rather than null.
        if (remoteEvent.UserQuests != null)
        {
            foreach (EvtaTix.TransactionServer.GuildEvent.EventQuest quest in remoteEvent.UserQuests)
            {
                UserQuests.Add(new EventQuest(quest));
            }
        }

        if (remoteEvent.GuildQuests != null)
        {
            foreach (EvtaTix.TransactionServer.GuildEvent.EventQuest quest in remoteEvent.GuildQuests)
            {
                GuildQuests.Add(new EventQuest(quest));
            }
        }
    }
    #endregion
    #region fields
    public string ID { get; set; }
    public string Name { get; set; }
    public DateTime ExpirationTime { get; set; }
    public string Description { get; set; }
    public int RegionID { get; set; }
    public List<EventQuest> UserQuests;
    public List<EventQuest> GuildQuests;
    public int CurrentLives { get; set; }
    public DateTime NextLifeRefillTime { get; set; }
    #endregion
    #region properties
    public bool HasExpired
    {
        get
        {
            // Uses a strict comparison: an event whose expiration equals the current server time
            // has not expired yet.
            return ExpirationTime < SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime;
        }
    }

    public string ItemId
    {
        get
        {
            return ID;
        }
    }

    public bool IsOfflineEvent
    {
        get
        {
            return ID == EvtaTix.Constants.Constants.GuildTutorialEventId;
        }
    }
    #endregion
    public class EventQuest
    {
        public class Requirement
        {
            #region constructor
            public Requirement(Dictionary<string, int> inventory)
            {
                Inventory = new Dictionary<string, int>(inventory);
            }
            #endregion
            #region fields
            public Dictionary<string, int> Inventory;
            #endregion
        }
        #region constructor
        public EventQuest(EvtaTix.TransactionServer.GuildEvent.EventQuest sourceQuest)
        {
            Id = sourceQuest.Id;
            Description = sourceQuest.Description;
            // Requirement copies the inventory dictionary; a null Requirements on the source quest
            // makes this line throw NullReferenceException.
            Requirements = new Requirement(sourceQuest.Requirements.Inventory);
        }
        #endregion
        #region fields
        public string Id;
        public string Description;
        public Requirement Requirements;
        #endregion
    }
}
