/// <summary>
/// The states of the HUD score bar's animator; the names are the animator's state names.
/// </summary>
public enum ScoreboardAnimatorState
{
    Idle,
    Moving,
    FastMoving,
    TargetIn,
    Passing,
    PassingLand,
}
