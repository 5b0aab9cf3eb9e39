/*
 * Plays a sound by string id through the shared audio manager.
 */
using EvtaTix.Match.Core;

using UnityEngine;

public class SoundComponent : MonoBehaviour
{
    public void Play(string audioID)
    {
        AudioManager.Instance.PlaySound(audioID);
    }
}
