/*
 * A repeating countdown that invokes a tick callback each time TickLength runs out, driven by
 * repeated Update calls. When persistence is on, every change to the time left is stored under a
 * per-clock key. At construction, the stored value is reloaded and advanced by the time since the
 * manager's last played time, and ticks missed while away are reported in one callback. Pause
 * freezes the countdown, Activate restarts it from a full tick, and Cancel zeroes it.
 */
using EvtaTix;
using System;

public class PlayerClock {
    private PlayerClockManager _manager;
    private Action<PlayerClock, int> _onTickCallback;

    private TimeSpan _currentTimeLeft;
    private bool _persist;

    public PlayerClock(PlayerClockManager manager, string clockId, TimeSpan tickLength, Action<PlayerClock, int> onTickCallback, bool persistClock) {
        _manager = manager;
        Id = clockId;
        TickLength = tickLength;
        _onTickCallback = onTickCallback;
        _persist = persistClock;

        // Starts from a full tick; LoadStoredValues may then replace this.
        _currentTimeLeft = tickLength;
        Active = true;

        // Runs last so the callback and Id are already set, which means the tick callback can fire
        // before the constructor returns.
        LoadStoredValues();
    }

    public string Id { get; private set; }

    public bool Active { get; private set; }

    public TimeSpan TickLength { get; set; }

    public TimeSpan CurrentTimeLeft {
        get {
            return _currentTimeLeft;
        }
        private set {
            _currentTimeLeft = value;
            // Every assignment writes storage, including each Update step while active.
            if(_persist) {
                EvtaTix.LocalDataCache.PlayerKeyValue.SetStringValue(StorageKey, _currentTimeLeft.ToString());
            }
        }
    }

    public void LoadStoredValues() {
        if(!_persist) {
            return;
        }

        // Calculate cached time left
        DateTime storedLastPlayedTime = _manager.GetLastPlayedTime();
        TimeSpan timeSinceLastPlayed = SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime - storedLastPlayedTime;
        TimeSpan storedTimeLeft;
        try {
            // If parsing throws, the clock falls back to a full tick.
            storedTimeLeft = TimeSpan.Parse(EvtaTix.LocalDataCache.PlayerKeyValue.GetStringValue(StorageKey));
        } catch {
            storedTimeLeft = TickLength;
        }

        // A last played time later than the current server time counts as no time away.
        if(timeSinceLastPlayed < TimeSpan.Zero) {
            timeSinceLastPlayed = TimeSpan.Zero;
        }

        if(timeSinceLastPlayed < storedTimeLeft) {
            CurrentTimeLeft = storedTimeLeft - timeSinceLastPlayed;
        } else {
            long tickAdvance;
            // The ticks value is the number of whole periods in the time past the stored
            // remainder, and tickAdvance is the leftover into the current period.
            long ticks = Math.DivRem((timeSinceLastPlayed - storedTimeLeft).Ticks, TickLength.Ticks, out tickAdvance);
            // Reaching this branch means the stored remainder ran out, so one more tick is
            // counted. Example: tick 10m, stored 4m, away 25m: 21m after the remainder gives 2
            // rem 1m, so 3 ticks and 9m left.
            ticks = ticks + 1;

            CurrentTimeLeft = TickLength - TimeSpan.FromTicks(tickAdvance);

            if(ticks > 0 && _onTickCallback != null) {
                _onTickCallback(this, (int)ticks);
            }
        }
    }

    public void DisableCallback() {
        _onTickCallback = null;
    }

    /// <summary>
    /// Unlike Cancel, Pause keeps the time left; Activate later resets it anyway.
    /// </summary>
    public void Pause() {
        Active = false;
    }

    public void Cancel() {
        Active = false;
        CurrentTimeLeft = TimeSpan.Zero;
    }

    public void Activate() {
        // Activating a clock that is already running keeps its current time.
        if(Active) {
            return;
        }

        Active = true;

        ResetTimer();
    }

    public void ResetTimer() {
        CurrentTimeLeft = TickLength;
    }

    public void Update(float deltaTime) {
        if(!Active) {
            return;
        }

        // The delta is truncated to whole milliseconds, so 0.0166 becomes 16 ms.
        TimeSpan deltaServerTime = TimeSpan.FromMilliseconds((int)(deltaTime * 1000));
        CurrentTimeLeft -= deltaServerTime;

        // At most one tick fires per call, and any overshoot is dropped by resetting to a full
        // TickLength. With no callback, the time keeps falling below zero.
        if(CurrentTimeLeft <= TimeSpan.Zero && _onTickCallback != null) {
            CurrentTimeLeft = TickLength;
            _onTickCallback(this, 1);
        }
    }

    public string FormattedTimeLeft {
        get {
            // Days are folded into hours, so 1 day 2h 3m 4s shows 26:03:04, while anything under
            // an hour shows only mm:ss.
            int hoursTotal = (CurrentTimeLeft.Days * 24) + CurrentTimeLeft.Hours;
            if(hoursTotal == 0) {
                return string.Format("{0:00}:{1:00}", CurrentTimeLeft.Minutes, CurrentTimeLeft.Seconds);
            } else {
                return string.Format("{0:00}:{1:00}:{2:00}", hoursTotal, CurrentTimeLeft.Minutes, CurrentTimeLeft.Seconds);
            }
        }
    }

    private string StorageKey {
        get {
            // Clocks with the same Id read and write one shared stored value.
            return "CLOCK_" + Id;
        }
    }
}
