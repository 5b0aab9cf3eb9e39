/// <summary>
/// Runs the inherited input timer only once MapController reports BuildableBuilt; otherwise
/// finishes the step immediately.
/// </summary>
public class WaitForBuildable : Block3DMapInputTimer
{
    protected override void Enable()
    {
        if (!SingletonGameObject<MapController>.Instance.BuildableBuilt)
        {
            StopSequenceItem();
            return;
        }
        base.Enable();
    }

}
