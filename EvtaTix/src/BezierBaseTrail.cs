/*
 * Moves this object along a Bezier path that a subclass builds, then destroys it once the tween
 * completes. Init sets _destination before calling ConstructPath, so a subclass can build its path
 * from it.
 */
using UnityEngine;
using EvtaTix.Utilities;


public abstract class BezierBaseTrail : MonoBehaviour
{
    protected LTBezierPath _path;

    protected Vector3 _destination;

    protected abstract void ConstructPath();

    public virtual void Init(Vector3 destination, float duration, System.Action onTweenEnds)
    {
        // The caller's callback is combined first, so it runs before the object is destroyed; a
        // null callback leaves only OnReachDestination.
        onTweenEnds += OnReachDestination;
        _destination = destination;
        ConstructPath();

        LeanTween.move(gameObject, _path, duration).setEase(LeanTweenType.easeOutSine).setOnComplete(onTweenEnds);
    }

    private void OnReachDestination()
    {
        gameObject.Destroy();
    }
}
