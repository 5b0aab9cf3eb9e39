using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.LevelEditor;
using EvtaTix.Utilities;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// This class manages all audio functionality in the game.
    /// </summary>
    public class AudioManager : SingletonGameObject<AudioManager>
    {
        [SerializeField]
        private AudioMixerGroup _sfxMixerGroup = null;
        [SerializeField]
        private AudioMixerGroup _sfxVoiceMixerGroup = null;
        [SerializeField]
        private MusicPlayer _musicPlayer = null;
        [SerializeField]
        private List<AudioClipEntry> _soundList = null;

        private Dictionary<AudioIdentifier, AudioClipInfo> _soundDict = new Dictionary<AudioIdentifier, AudioClipInfo>();
        private Dictionary<AudioIdentifier, float> _restrictRepeatDict = new Dictionary<AudioIdentifier, float>();
        private List<ActiveSoundInfo> _audioSourceSoundList = new List<ActiveSoundInfo>();
        private List<Coroutine> _soundSubCoroutines = new List<Coroutine>();
        private AudioListener _audioListener;
        private int _updateCounter = 0;
        private bool _soundOff;
        private bool _haveAudioListener;

        public MusicPlayer GlobalMusicPlayer { get { return _musicPlayer; } }

        /// <summary>
        /// Plays the sound with the given AudioID.
        /// </summary>
        /// <param name="audioID">the ID of the sound to play.</param>
        /// <param name="delay">The amount of delay before starting playback. Default is 0.</param>
        /// <param name="loop">Whether or not to loop this clip.</param>
        /// <param name="restrictRepeat">Whether or not this sound will be restricted from repeating itself within a given time.</param>
        /// <param name="restrictExpiration">The amount of time to restrict repeating of this sound.</param>
        /// <param name="duration">How long this AudioClip will play before fading. 0 is the same as playing until the end of the clip without fading.</param>
        /// <param name="timeOffset">Amount of seconds into the song to start playing from.</param>
        public void PlaySound(AudioIdentifier audioID, float delay = 0f, bool loop = false, bool restrictRepeat = false, 
            float restrictExpiration = 0f, float duration = 0f, float timeOffset = 0f)
        {
            if (_soundOff || IsRestrictedFromRepeating(audioID))
                return;

            if (!_soundDict.ContainsKey(audioID))
            {
                DebugLog.LogWarning("Could not find sound for requested audioId: " + audioID);
                return;
            }

            AudioClipInfo targetAudioClip = _soundDict[audioID];

            // Check if the same sound was already started this frame with the same delay. If it was, don't play again.
            int soundSourceIndex = -1;
            for(int i = 0; i < _audioSourceSoundList.Count; i++) 
            {
                if (_audioSourceSoundList[i].audioSource.isPlaying)
                {
                    if (_audioSourceSoundList[i].audioSource.clip == targetAudioClip.audioClip
                        && _audioSourceSoundList[i].updateIndex == _updateCounter
                        && _audioSourceSoundList[i].delay == delay)
                    {
                        return;
                    }
                }
                else if (soundSourceIndex < 0)
                {
                    soundSourceIndex = i;
                }
            }

            // One of the AudioSources was stopped and can be reused.
            if (soundSourceIndex >= 0)
            {
                // Grab stopped AudioSource.
                ActiveSoundInfo stoppedAudioInfo = _audioSourceSoundList[soundSourceIndex];
                stoppedAudioInfo.audioSource.clip = targetAudioClip.audioClip;
                stoppedAudioInfo.audioSource.volume = targetAudioClip.volume;
                // Negative results clamp to zero. For example, startTime 0.2 with timeOffset -1
                // starts at 0.
                stoppedAudioInfo.audioSource.time = Mathf.Max(targetAudioClip.startTime + timeOffset, 0f);
                stoppedAudioInfo.audioSource.loop = loop;
                stoppedAudioInfo.audioSource.outputAudioMixerGroup = GetAudioMixerGroup(audioID);
                // StopAllSounds disables every source, so a reused source has to be enabled again
                // before PlayDelayed.
                stoppedAudioInfo.audioSource.enabled = true;
                stoppedAudioInfo.audioSource.PlayDelayed(delay);
                stoppedAudioInfo.updateIndex = _updateCounter;
                stoppedAudioInfo.delay = delay;
                stoppedAudioInfo.loop = loop;

                // Restrict repeating only if requested.
                if (restrictRepeat)
                    AddToRestrictRepeatList(audioID, restrictExpiration);

                // The fade waits delay + duration, so it begins `duration` seconds after audible
                // playback starts. The fade itself then takes SoundFadeOutDuration.
                if (duration > 0f)
                    StartCoroutine(FadeOutSoundCoroutine(stoppedAudioInfo.audioSource, delay + duration));

                return; // Early out, we have reused the stopped AudioSource
            }
                
            // Max number of AudioSources already exist.
            if (_audioSourceSoundList.Count >= Constants.Constants.MaxSimulanteousAudioSources)
                 return;

            // Must create new AudioSource.
            ActiveSoundInfo soundInfo = new ActiveSoundInfo();
            soundInfo.audioSource = gameObject.AddComponent<AudioSource>();
            soundInfo.audioSource.clip = targetAudioClip.audioClip;
            soundInfo.audioSource.volume = targetAudioClip.volume;
            soundInfo.audioSource.time = Mathf.Max(targetAudioClip.startTime + timeOffset, 0f);
            soundInfo.audioSource.loop = loop;
            soundInfo.audioSource.playOnAwake = false;
            soundInfo.audioSource.ignoreListenerPause = false;
            // 128 is the middle of Unity's 0 to 256 priority range.
            soundInfo.audioSource.priority = 128;
            soundInfo.audioSource.outputAudioMixerGroup = GetAudioMixerGroup(audioID);
            soundInfo.audioSource.enabled = true;
            soundInfo.audioSource.PlayDelayed(delay);
            soundInfo.updateIndex = _updateCounter;
            soundInfo.delay = delay;
            soundInfo.loop = loop;
            _audioSourceSoundList.Add(soundInfo);

            // Restrict repeating only if requested.
            if (restrictRepeat)
                AddToRestrictRepeatList(audioID, restrictExpiration);

            if (duration > 0f)
                StartCoroutine(FadeOutSoundCoroutine(soundInfo.audioSource, delay + duration));
        }

        /// <summary>
        /// Alternative sound force for animations and playmaker.
        /// </summary>
        /// <param name="audioIDString">Name of the sound id as a string.</param>
        public void PlaySound(string audioIDString)
        {
            if (_soundOff)
                return;

            // A null or unparsable name falls through as INVALID_AUDIO_ID. The main overload then
            // logs a warning unless that ID has an entry in the sound list.
            AudioIdentifier audioId = AudioIdentifier.INVALID_AUDIO_ID;
            if (audioIDString != null)
            {
                try
                {
                    audioId = (AudioIdentifier) Enum.Parse(typeof(AudioIdentifier), audioIDString, true);
                }
                catch (ArgumentException)
                {
                    DebugLog.LogError(audioIDString + " is not a member of AudioIdentifier.");
                }
            }

            PlaySound(audioId, delay: 0f, loop: false, restrictRepeat: false, restrictExpiration: 0f, duration: 0f, timeOffset: 0f);
        }

        /// <summary>
        /// Stops playing the sound associated with the given key.
        /// </summary>
        /// <param name="audioID">the ID of the sound to stop.</param>
        /// <param name="delay">The amount of time before sound stopping. Default is 0.</param>
        /// <param name="immediate">Determines whether or not to fade the sound before stopping it.</param>
        public void StopSound(AudioIdentifier audioID, float delay = 0f, bool immediate = false)
        {
            // FindSoundSource indexes the dictionary directly, so an ID with no loaded clip throws
            // KeyNotFoundException here instead of being ignored. Only the first playing source
            // with that clip is stopped.
            AudioSource soundSource = FindSoundSource(audioID);
            if (soundSource != null)
            {
                if (immediate)
                    soundSource.Stop();
                else
                    StartCoroutine(FadeOutSoundCoroutine(soundSource, delay));
            }
        }

        /// <summary>
        /// Turns the sound on or off depending on the bool passed in.
        /// </summary>
        /// <param name="disabled">Turns the sound off if true and on if false.</param>
        public void DisableSound(bool disabled)
        {
            // Repeated calls with the same value do nothing. Listeners get one event per actual
            // change, and StopAllSounds does not run twice.
            if (_soundOff == disabled)
                return;

            _soundOff = disabled;
            Events.Instance.Raise(new AudioEvent { Event = (_soundOff) ? AudioEvent.EventType.SOUND_DISABLED : AudioEvent.EventType.SOUND_ENABLED });
            // This pauses every AudioSource that does not ignore listener pause, including sources
            // outside this manager.
            AudioListener.pause = disabled;

            if (!disabled)
                return;

            StopAllSounds();
        }

        /// <summary>
        /// Toggle sound on or off.
        /// </summary>
        /// <returns>True if sound is off, false if it is on.</returns>
        public bool ToggleSoundOnOff()
        {
            DisableSound(!_soundOff);
            return _soundOff;
        }

        /// <summary>
        /// Stops all sounds being played by this manager.
        /// </summary>
        public void StopAllSounds()
        {
            // Pending fade coroutines are stopped first so they cannot act on sources that are
            // being stopped and disabled here. Outer FadeOutSoundCoroutine instances are not
            // tracked, so one still waiting out its delay may later fade a source that has since
            // been reused for the same clip.
            StopSoundCoroutines();
            foreach (ActiveSoundInfo soundInfo in _audioSourceSoundList)
            {
                if (soundInfo.audioSource.isPlaying)
                    soundInfo.audioSource.Stop();
                soundInfo.audioSource.enabled = false;
            }
        }

        /// <summary>
        /// Gets the playback duration of the sound associated with the given ID.
        /// </summary>
        /// <param name="audioID">The ID of the sound to get the duration of.</param>
        /// <returns>The playback duration of the specified sound, or zero for the invalid ID.</returns>
        public float GetSoundLength(AudioIdentifier audioID)
        {
            // Any other ID without a loaded entry, such as a duplicate or a null-clip entry
            // skipped in Init, throws KeyNotFoundException.
            return (audioID != AudioIdentifier.INVALID_AUDIO_ID) ? _soundDict[audioID].audioClip.length : 0f;
        }

        /// <summary>
        /// Request the AudioListener component to be placed on a new GameObject.
        /// Useful when the audio needs to be placed in a context of a scene with movable camera & audio.
        /// </summary>
        /// <param name="requestingGameObject">GameObject that will receive the AudioListener.</param>
        /// <returns>True if requesting the listener is valid. Otherwise, false.</returns>
        public bool RequestAudioListener(GameObject requestingGameObject)
        {
            // _haveAudioListener is true only while the listener sits on this GameObject, so it
            // can be lent out once and must be returned before it is lent again.
            if (!_haveAudioListener || requestingGameObject == null)
            {
                DebugLog.LogError("Audio Manager can't give the Audio Listener because it doesn't have it or requesting GameObject is null.");
                return false;
            }

            // Remove the current listener and add a new one to the requesting GameObject.
            Destroy(_audioListener);
            _audioListener = requestingGameObject.AddComponent<AudioListener>();
            _haveAudioListener = false;

            return true;
        }

        /// <summary>
        /// Return the AudioListener component to the AudioManager GameObject.
        /// </summary>
        /// <returns>True if returning the listener is valid. Otherwise, false.</returns>
        public bool ReturnAudioListener()
        {
            if (_haveAudioListener)
            {
                DebugLog.LogError("Audio Manager already has the Audio Listener!");
                return false;
            }

            // Remove the current listener and add a new one to this GameObject.
            Destroy(_audioListener);
            _audioListener = gameObject.AddComponent<AudioListener>();
            _haveAudioListener = true;

            return true;
        }

        private void Start()
        {
            Init();
            // Init runs before the listeners are added, so the restart handler can never run
            // against an uninitialized dictionary.
            Events.Instance.AddListener<ApplicationRestartEvent>(HandleApplicationRestart);
            Events.Instance.AddListener<PlayerSoundDisabledEvent>(HandleSoundDisabledEvent);
        }

        public override void OnDestroy()
        {
            Events.Instance.RemoveListener<PlayerSoundDisabledEvent>(HandleSoundDisabledEvent);
            Events.Instance.RemoveListener<ApplicationRestartEvent>(HandleApplicationRestart);
            base.OnDestroy();
        }

        private void Init()
        {
            // An existing listener is left alone on restart, including one currently lent to
            // another GameObject.
            if (_audioListener == null)
            {
                // Add AudioListener if it hasn't been added externally.
                _audioListener = gameObject.AddComponent<AudioListener>();
                // Pause state is reapplied because DisableSound returns early when _soundOff
                // already matches.
                AudioListener.pause = _soundOff;
                _haveAudioListener = true;
            }

            // The dictionary is rebuilt from scratch on every restart. For a duplicate ID the
            // first entry in the list wins.
            _soundDict.Clear();
            foreach (AudioClipEntry entry in _soundList)
            {
                if (_soundDict.ContainsKey(entry.audioID))
                {
                    DebugLog.LogError("Duplicate key detected: " + entry.audioID + ". Check AudioManager Settings.");
                    continue;
                }

                if (entry.clipInfo.audioClip == null)
                {
                    DebugLog.LogError("ERROR: Null clip found for Audio ID: " + entry.audioID);
                    continue;
                }

                // Cache data from the serialized list to be used at runtime.
                AudioClipInfo runtimeClipInfo = new AudioClipInfo()
                {
                    audioClip = entry.clipInfo.audioClip,
                    volume = entry.clipInfo.volume,
                    startTime = entry.clipInfo.startTime
                };

                _soundDict.Add(entry.audioID, runtimeClipInfo);
            }

            // In edit mode all music and sound stay off regardless of the player's saved settings.
            if (!LevelEditorManager.IsEditMode)
            {
                _musicPlayer.DisableMusic((SingletonGameObject<PlayerPersistenceManager>.Instance.MusicDisabled));
                DisableSound(SingletonGameObject<PlayerPersistenceManager>.Instance.SoundDisabled);
            }
            else
            {
                _musicPlayer.DisableMusic(true);
                DisableSound(true);
            }
        }

        private void Update()
        {
            // The counter marks which frame a source was started in, for the same-frame duplicate
            // check in PlaySound.
            ++_updateCounter;
            UpdateRestrictRepeatList(Time.deltaTime);
        }

        private void HandleApplicationRestart(ApplicationRestartEvent msg)
        {
            Init();
        }

        private AudioSource FindSoundSource(AudioIdentifier audioID)
        {
            AudioClipInfo audioClip = _soundDict[audioID];
            for (int i = 0; i < _audioSourceSoundList.Count; i++)
            {
                if (_audioSourceSoundList[i].audioSource.isPlaying && _audioSourceSoundList[i].audioSource.clip == audioClip.audioClip)
                    return _audioSourceSoundList[i].audioSource;
            }
            return null;
        }

        private IEnumerator FadeAudioSourceCoroutine(AudioSource audioSource, float startVolume, float endVolume, float totalDuration)
        {
            float elapsed = 0;
            float previousTime = Time.time;
            float volumeDelta = endVolume - startVolume;

            // Volume is linear in elapsed scaled time. For example, fading from 0.8 to 0 over 0.5
            // s gives 0.4 at 0.25 s. The first frame always uses the start volume. A totalDuration
            // of 0 or less sets endVolume at once. Time.time stops while timeScale is 0, so the
            // fade stalls during a pause.
            while (elapsed < totalDuration)
            {
                // Calculate a volume ratio from 0 to 1 along the total duration.
                float currentTime = Time.time;
                float ratio = elapsed / totalDuration;

                audioSource.volume = startVolume + (ratio * volumeDelta);
                elapsed += currentTime - previousTime;
                previousTime = currentTime;

                yield return null;
            }
            audioSource.volume = endVolume;
        }

        private void StopSoundCoroutines()
        {
            foreach (Coroutine subCoroutine in _soundSubCoroutines)
            {
                StopCoroutine(subCoroutine);
            }
            _soundSubCoroutines.Clear();
        }

        private void HandleSoundDisabledEvent(PlayerSoundDisabledEvent msg)
        {
            DisableSound(msg.Disabled);
        }

        private IEnumerator FadeOutSoundCoroutine(AudioSource soundSource, float delay)
        {
            // A source that is not playing when the fade is requested is never faded or stopped.
            // That includes a source still waiting on PlayDelayed, since isPlaying is false during
            // that wait.
            if (soundSource.isPlaying)
            {
                AudioClip clip = soundSource.clip;
                // Start fading after the specified delay has passed.
                if (delay > 0)
                    yield return new WaitForSeconds(delay);

                // A sound that ended meanwhile may have left its source to another sound.
                if (!soundSource.isPlaying || soundSource.clip != clip)
                    yield break;

                // Gradually fade out, then stop the audio.
                Coroutine routine = StartCoroutine(FadeAudioSourceCoroutine(soundSource, soundSource.volume, 0f, Constants.Constants.SoundFadeOutDuration));
                // The sub-coroutine is tracked so StopSoundCoroutines can cancel it. If it is
                // cancelled, this outer coroutine never resumes, so the Remove call below is
                // skipped and Stop is not called.
                _soundSubCoroutines.Add(routine);
                yield return routine;
                _soundSubCoroutines.Remove(routine);

                soundSource.Stop();
            }
        }

        private void AddToRestrictRepeatList(AudioIdentifier audioID, float expirationTime)
        {
            // A repeated request replaces the remaining time instead of adding to it. An
            // expiration of 0 still blocks the sound until the next Update.
            _restrictRepeatDict[audioID] = expirationTime;
        }

        private void UpdateRestrictRepeatList(float deltaTime)
        {
            if (_restrictRepeatDict.Count <= 0)
                return;

            // The keys are copied so the dictionary can be changed while iterating over them.
            List<AudioIdentifier> keysToUpdate = _restrictRepeatDict.Keys.ToList();
            foreach (AudioIdentifier key in keysToUpdate)
            {
                float time = _restrictRepeatDict[key];
                // An entry expires once its remaining time fits within this frame's delta. For
                // example, 0.3 s left with a delta of 0.016 becomes 0.284.
                if (time <= deltaTime)
                {
                    _restrictRepeatDict.Remove(key);
                }
                else
                {
                    _restrictRepeatDict[key] = time - deltaTime;
                }
            }
        }

        private bool IsRestrictedFromRepeating(AudioIdentifier audioID)
        {
            return _restrictRepeatDict.ContainsKey(audioID);
        }

        private AudioMixerGroup GetAudioMixerGroup(AudioIdentifier audioID)
        {
            // Relies on the voice IDs forming one contiguous enum range, with VO_START_ID and VO_END_ID
            // included.
            if (audioID >= AudioIdentifier.VO_START_ID && audioID <= AudioIdentifier.VO_END_ID)
                return _sfxVoiceMixerGroup;
            else
                return _sfxMixerGroup;
        }

        [Serializable]
        private class AudioClipEntry
        {
            public AudioIdentifier audioID = AudioIdentifier.INVALID_AUDIO_ID;
            public AudioClipInfo clipInfo = null;
        }

        /// <summary>
        /// Used to store basic data about audio clips used throughout the whole game.
        /// </summary>
        [Serializable]
        private class AudioClipInfo
        {
            public AudioClip audioClip = null;
            [Range(0f, 1f)]
            public float volume = 0.5f;
            public float startTime = 0.0f;
        }

        private class ActiveSoundInfo
        {
            public AudioSource audioSource = null;
            public int updateIndex = 0;
            public float delay = 0f;
            public bool loop = false;
        }
    }
}
