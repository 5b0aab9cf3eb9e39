// Stand-in for the Unity engine: AudioSource, AudioListener and UnityEngine.Audio's mixer types. Nothing is heard:
// a source "plays" its clip for the clip's length in Time.time (after any delay), unless it loops.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixerGroup() { }
	}
}

namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		static bool _pause;

		public AudioListener() { }

		// Pausing the listener pauses every source that does not ignore listener pause.
		public static bool pause
		{
			get => _pause;
			set
			{
				if (_pause == value) return;
				foreach (var s in FindObjectsOfType<AudioSource>()) s.Sync();
				_pause = value;
			}
		}

		public static float volume { get; set; } = 1f;

		internal static void ResetStatics() { _pause = false; volume = 1f; }
	}

	public class AudioSource : Behaviour
	{
		// Run-time state: an instantiated copy is not playing.
		[NonSerialized] bool _playing;        // Play was called and the source was not stopped
		[NonSerialized] bool _paused;         // Pause() was called
		[NonSerialized] float _startAt;       // Time.time when sound starts (after the delay)
		[NonSerialized] float _played;        // seconds of the clip already played before _lastSync
		[NonSerialized] float _lastSync;
		[NonSerialized] float _offset;        // the clip position playback started from (time)

		public AudioSource() { }

		public AudioClip clip { get; set; }
		public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
		float _volume = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		bool Halted => _paused || (AudioListener.pause && !ignoreListenerPause) || !isActiveAndEnabled;

		float Length => clip ? clip.length : 0f;

		// Brings the played position up to Time.time.
		internal void Sync()
		{
			float now = Time.time;
			if (_playing && !Halted)
			{
				float from = Math.Max(_lastSync, _startAt);
				if (now > from) _played += (now - from) * Math.Abs(pitch);
			}
			_lastSync = now;
			if (_playing && !loop && _played + _offset > Length + 1e-6f) { _playing = false; _played = 0f; _offset = 0f; }
		}

		public bool isPlaying
		{
			get
			{
				Sync();
				return _playing && !Halted;
			}
		}

		// The position in the clip, in seconds.
		public float time
		{
			get
			{
				Sync();
				if (!_playing) return _offset;
				float t = _offset + _played;
				return loop && Length > 0f ? t % Length : Math.Min(t, Length);
			}
			set
			{
				Sync();
				_offset = Math.Max(0f, value);
				_played = 0f;
			}
		}

		public void Play() => PlayDelayed(0f);

		public void Play(ulong delay) => PlayDelayed(delay / 44100f);

		public void PlayDelayed(float delay)
		{
			if (!clip) return;
			_playing = true;
			_paused = false;
			_played = 0f;
			_startAt = Time.time + Math.Max(0f, delay);
			_lastSync = Time.time;
		}

		public void Stop()
		{
			Sync();
			_playing = false;
			_paused = false;
			_played = 0f;
			_offset = 0f;
		}

		public void Pause() { Sync(); if (_playing) _paused = true; }

		public void UnPause() { Sync(); _paused = false; }

		void OnDisable() { Stop(); }

		void Awake() { if (playOnAwake && clip) Play(); }
	}
}
