/// <summary>
/// Player-state events. The lives and inventory updates carry nothing; the sound and music events
/// each carry a Disabled flag set once in the constructor.
/// </summary>
public class PlayerLivesUpdatedEvent : GameEvent
{
}

public class PlayerSoundDisabledEvent : GameEvent
{
    public bool Disabled { get; private set; }

    public PlayerSoundDisabledEvent(bool disabled)
    {
        this.Disabled = disabled;
    }
}

public class PlayerMusicDisabledEvent : GameEvent
{
    public bool Disabled { get; private set; }

    public PlayerMusicDisabledEvent(bool disabled)
    {
        this.Disabled = disabled;
    }
}

public class PlayerInventoryUpdatedEvent : GameEvent
{
}
