using UnityEngine;

/// <summary>
/// One step of a tutorial sequence.
/// </summary>
public abstract class SequenceItem : MonoBehaviour
{
}
