/*
 * Claims the audio listener from AudioManager when enabled and gives it back when disabled. On
 * quit it is returned once, and the flag stops OnDisable returning it again.
 */
using EvtaTix.Match.Core;
using UnityEngine;

public class RequestAudioListener : MonoBehaviour 
{
    private bool _applicationQuitting = false;
    
    private void OnEnable()
    {
        _applicationQuitting = false;
        AudioManager.Instance.RequestAudioListener(gameObject);
    }

    void OnApplicationQuit()
    {
        AudioManager.Instance.ReturnAudioListener();
        _applicationQuitting = true;
    }

    private void OnDisable()
    {
        if(!_applicationQuitting)
            AudioManager.Instance.ReturnAudioListener();
    }
}
