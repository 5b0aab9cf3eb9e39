/*
 * Immutable notification event: the constructor sets the kind, player name, id and message
 * template, and every setter is private.
 */
using System;

public class FlyByNotificationEvent : GameEvent
{
    public enum Type
    {
        /// <summary>
        /// Explicit values keep each member's number stable if members are reordered.
        /// </summary>
        LevelNumber = 10,
        CommonBuildable = 20,
        LastBuildable = 30
    }

    public FlyByNotificationEvent(Type type, string playerName, string facebookId, MessageTemplate template)
    {
        NotificationType = type;
        PlayerName = playerName;
        FacebookId = facebookId;
        MessageTemplate = template;
    }

    public Type NotificationType { get; private set; }

    public string PlayerName { get; private set; }

    public string FacebookId { get; private set; }

    public MessageTemplate MessageTemplate { get; private set; }
}
