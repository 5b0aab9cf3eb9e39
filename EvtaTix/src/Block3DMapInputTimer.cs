using System.Collections;
using UnityEngine;

/// <summary>
/// A tutorial step that keeps the map from taking input for a while, then stops.
/// </summary>
public class Block3DMapInputTimer : SequenceItem
{
    [SerializeField]
    private float _duration;

    protected override void Enable()
    {
        SingletonGameObject<UIManager>.Instance.RequestRaycastBlocking(gameObject);
        StartCoroutine(StopAfterDuration());
    }

    protected override void Disable()
    {
        SingletonGameObject<UIManager>.Instance.ReleaseRaycastBlocking(gameObject);
    }

    private IEnumerator StopAfterDuration()
    {
        yield return new WaitForSeconds(_duration);
        StopSequenceItem();
    }
}
