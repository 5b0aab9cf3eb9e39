using System;
using System.Collections.Generic;
using UnityEngine;
using EvtaTix.Enumerations;
using EvtaTix.Utilities;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Plays the game's music, one track at a time, on AudioSources of its own GameObject. A new
    /// track crossfades with the one before it over Constants.CrossfadeTimeAmount. A track can be
    /// set aside ("paused") while a short music piece plays, and comes back when UnPauseMusic's
    /// delay has passed. A non-looping track reports its end through the callback given to Play.
    /// </summary>
    public class MusicPlayer : MonoBehaviour
    {
        [SerializeField]
        private List<MusicClipEntry> _musicList = null;
        // Volume factor applied to all music while the pause effect is on.
        [SerializeField]
        [Range(0f, 1f)]
        private float _pauseEffectVolume = 0.3f;

        private Dictionary<AudioIdentifier, MusicClipEntry> _musicDict;
        private List<AudioSource> _freeSources = new List<AudioSource>();
        private List<MusicTrack> _fadingTracks = new List<MusicTrack>();
        private MusicTrack _currentTrack;
        private MusicTrack _pausedTrack;
        // Seconds until the paused track comes back; negative when nothing is scheduled.
        private float _unpauseTimeLeft = -1f;
        private bool _musicDisabled;
        private bool _pauseEffect;

        /// <summary>
        /// Plays the music with the given id in place of the current one.
        /// </summary>
        /// <param name="audioID">The music to play.</param>
        /// <param name="loop">Whether the track loops.</param>
        /// <param name="onFinished">Called with the id when a non-looping track has played to its end.</param>
        /// <param name="loopDuration">If above 0, the current track is paused, and after this many seconds the new track gives way to it again.</param>
        /// <param name="pauseCurrentMusic">Pause the current track, to be brought back by UnPauseMusic, instead of fading it out.</param>
        /// <param name="keepPausedMusic">Keep the track already paused and the pending UnPauseMusic, or with none paused, pause the current track for it; otherwise both are dropped.</param>
        public void Play(AudioIdentifier audioID, bool loop, Action<AudioIdentifier> onFinished, float loopDuration = 0f,
            bool pauseCurrentMusic = false, bool keepPausedMusic = false)
        {
            MusicClipEntry entry = GetEntry(audioID);
            if (entry == null)
            {
                DebugLog.LogWarning("Could not find music for requested audioId: " + audioID);
                return;
            }

            if (!keepPausedMusic)
                StopPausedMusic();

            bool crossfade = _currentTrack != null;
            if (_currentTrack != null)
            {
                // Only one track is kept paused; any other current track fades out.
                if ((pauseCurrentMusic || keepPausedMusic || loopDuration > 0f) && _pausedTrack == null)
                {
                    _pausedTrack = _currentTrack;
                    _pausedTrack.fadeTarget = 0f;
                    _pausedTrack.fadeSpeed = GetCrossfadeSpeed();
                }
                else
                {
                    FadeOut(_currentTrack, GetCrossfadeSpeed());
                }
            }

            AudioSource source = GetFreeSource();
            source.clip = entry.audioClip;
            source.loop = loop;
            source.time = Mathf.Max(entry.startTime, 0f);

            _currentTrack = new MusicTrack
            {
                audioID = audioID,
                audioSource = source,
                volume = entry.volume,
                fade = crossfade ? 0f : 1f,
                fadeTarget = 1f,
                fadeSpeed = GetCrossfadeSpeed(),
                loop = loop,
                onFinished = onFinished
            };
            ApplyVolume(_currentTrack);
            source.PlayDelayed(0f);

            if (loopDuration > 0f)
                _unpauseTimeLeft = loopDuration;
        }

        /// <summary>
        /// The length in seconds of the music with the given id, or 0 when it has no clip.
        /// </summary>
        public float GetMusicLength(AudioIdentifier audioID)
        {
            MusicClipEntry entry = GetEntry(audioID);
            return (entry != null && entry.audioClip != null) ? entry.audioClip.length : 0f;
        }

        /// <summary>
        /// Brings the paused track back after the given number of seconds, crossfading with the
        /// current one. The paused track is the one paused at that time, so this may be called
        /// before the Play that pauses it. A delay of 0 or less brings it back on the next frame.
        /// </summary>
        public void UnPauseMusic(float delay)
        {
            _unpauseTimeLeft = Mathf.Max(delay, 0f);
        }

        /// <summary>
        /// Turns the pause effect on or off: while it is on, all music plays at a lowered volume.
        /// </summary>
        public void SetMusicPauseEffect(bool enabled)
        {
            _pauseEffect = enabled;
            ApplyVolumes();
        }

        /// <summary>
        /// Fades out and drops the paused track and cancels a pending UnPauseMusic.
        /// </summary>
        public void StopPausedMusic()
        {
            _unpauseTimeLeft = -1f;
            if (_pausedTrack == null)
                return;

            FadeOut(_pausedTrack, GetCrossfadeSpeed());
            _pausedTrack = null;
        }

        /// <summary>
        /// Stops all music, the paused track included.
        /// </summary>
        /// <param name="fadeDuration">Seconds to fade out over.</param>
        /// <param name="immediate">Stop at once without fading.</param>
        public void StopMusic(float fadeDuration, bool immediate)
        {
            _unpauseTimeLeft = -1f;
            float speed = fadeDuration > 0f ? 1f / fadeDuration : float.MaxValue;
            if (_currentTrack != null)
                FadeOut(_currentTrack, speed);
            if (_pausedTrack != null)
                FadeOut(_pausedTrack, speed);
            _currentTrack = null;
            _pausedTrack = null;

            if (!immediate && fadeDuration > 0f)
                return;

            foreach (MusicTrack track in _fadingTracks)
                ReleaseSource(track.audioSource);
            _fadingTracks.Clear();
        }

        /// <summary>
        /// Mutes or unmutes all music. Tracks go on playing silently, so music comes back where it
        /// would be when re-enabled.
        /// </summary>
        public void DisableMusic(bool disabled)
        {
            _musicDisabled = disabled;
            ApplyVolumes();
        }

        private void Awake()
        {
            Events.Instance.AddListener<PlayerMusicDisabledEvent>(HandleMusicDisabledEvent);
        }

        private void OnDestroy()
        {
            Events.Instance.RemoveListener<PlayerMusicDisabledEvent>(HandleMusicDisabledEvent);
        }

        private void Update()
        {
            float deltaTime = Time.unscaledDeltaTime;

            if (_currentTrack != null)
                UpdateFade(_currentTrack, deltaTime);

            // The paused track's source is paused once it has faded out, and keeps its position.
            if (_pausedTrack != null && UpdateFade(_pausedTrack, deltaTime) && _pausedTrack.audioSource.isPlaying)
                _pausedTrack.audioSource.Pause();

            for (int i = _fadingTracks.Count - 1; i >= 0; i--)
            {
                if (UpdateFade(_fadingTracks[i], deltaTime))
                {
                    ReleaseSource(_fadingTracks[i].audioSource);
                    _fadingTracks.RemoveAt(i);
                }
            }

            if (_unpauseTimeLeft >= 0f)
            {
                _unpauseTimeLeft -= deltaTime;
                if (_unpauseTimeLeft <= 0f)
                {
                    _unpauseTimeLeft = -1f;
                    ResumePausedTrack();
                }
            }

            // The callback may start the next track, so the finished one is cleared first.
            if (_currentTrack != null && !_currentTrack.loop && !_currentTrack.audioSource.isPlaying)
            {
                MusicTrack finishedTrack = _currentTrack;
                _currentTrack = null;
                ReleaseSource(finishedTrack.audioSource);
                if (finishedTrack.onFinished != null)
                    finishedTrack.onFinished(finishedTrack.audioID);
            }
        }

        private void ResumePausedTrack()
        {
            if (_pausedTrack == null)
                return;

            if (_currentTrack != null)
                FadeOut(_currentTrack, GetCrossfadeSpeed());

            _currentTrack = _pausedTrack;
            _pausedTrack = null;
            _currentTrack.fadeTarget = 1f;
            _currentTrack.fadeSpeed = GetCrossfadeSpeed();
            _currentTrack.audioSource.UnPause();
        }

        private void HandleMusicDisabledEvent(PlayerMusicDisabledEvent msg)
        {
            DisableMusic(msg.Disabled);
        }

        private void FadeOut(MusicTrack track, float speed)
        {
            track.fadeTarget = 0f;
            track.fadeSpeed = speed;
            _fadingTracks.Add(track);
        }

        // Moves the track's fade toward its target; true once it has faded out completely.
        private bool UpdateFade(MusicTrack track, float deltaTime)
        {
            track.fade = Mathf.MoveTowards(track.fade, track.fadeTarget, track.fadeSpeed * deltaTime);
            ApplyVolume(track);
            return track.fadeTarget <= 0f && track.fade <= 0f;
        }

        private void ApplyVolumes()
        {
            if (_currentTrack != null)
                ApplyVolume(_currentTrack);
            if (_pausedTrack != null)
                ApplyVolume(_pausedTrack);
            foreach (MusicTrack track in _fadingTracks)
                ApplyVolume(track);
        }

        private void ApplyVolume(MusicTrack track)
        {
            float factor = _musicDisabled ? 0f : (_pauseEffect ? _pauseEffectVolume : 1f);
            track.audioSource.volume = track.volume * track.fade * factor;
        }

        private float GetCrossfadeSpeed()
        {
            float duration = Constants.Constants.CrossfadeTimeAmount;
            return duration > 0f ? 1f / duration : float.MaxValue;
        }

        private AudioSource GetFreeSource()
        {
            if (_freeSources.Count > 0)
            {
                AudioSource source = _freeSources[_freeSources.Count - 1];
                _freeSources.RemoveAt(_freeSources.Count - 1);
                return source;
            }

            AudioSource newSource = gameObject.AddComponent<AudioSource>();
            newSource.playOnAwake = false;
            // Music is switched by its own setting, not paused with the sound effects.
            newSource.ignoreListenerPause = true;
            // 0 is the highest priority in Unity's 0 to 256 range.
            newSource.priority = 0;
            return newSource;
        }

        private void ReleaseSource(AudioSource source)
        {
            source.Stop();
            source.clip = null;
            _freeSources.Add(source);
        }

        private MusicClipEntry GetEntry(AudioIdentifier audioID)
        {
            // Built on first use, from the serialized list. For a duplicate ID the first entry wins.
            if (_musicDict == null)
            {
                _musicDict = new Dictionary<AudioIdentifier, MusicClipEntry>();
                if (_musicList != null)
                {
                    foreach (MusicClipEntry entry in _musicList)
                    {
                        if (entry == null || entry.audioClip == null || _musicDict.ContainsKey(entry.audioID))
                        {
                            DebugLog.LogError("Duplicate or empty music entry: " + (entry != null ? entry.audioID.ToString() : "null"));
                            continue;
                        }
                        _musicDict.Add(entry.audioID, entry);
                    }
                }
            }

            MusicClipEntry found;
            return _musicDict.TryGetValue(audioID, out found) ? found : null;
        }

        [Serializable]
        private class MusicClipEntry
        {
            public AudioIdentifier audioID = AudioIdentifier.INVALID_AUDIO_ID;
            public AudioClip audioClip = null;
            [Range(0f, 1f)]
            public float volume = 0.5f;
            public float startTime = 0.0f;
        }

        private class MusicTrack
        {
            public AudioIdentifier audioID;
            public AudioSource audioSource;
            public float volume;
            public float fade;
            public float fadeTarget;
            public float fadeSpeed;
            public bool loop;
            public Action<AudioIdentifier> onFinished;
        }
    }
}
