/*
 * Plays its configured sound on a pointer click, but only when the event's selected object is this
 * game object; null event data is ignored.
 */
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;

using UnityEngine;
using UnityEngine.EventSystems;

public class SoundPointerEventComponent : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private AudioIdentifier _audioID;

    private void Play()
    {
        AudioManager.Instance.PlaySound(_audioID);
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (data == null)
        {
            return;
        }

        if (data.selectedObject == gameObject)
        {
            Play();
        }
    }
}
