// Stand-in for the Unity engine: the legacy Animation component and AnimationState (no curves are sampled;
// a clip "plays" for its length in scaled time).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	[Serializable]
	public class AnimationState
	{
		internal Animation _owner;
		[NonSerialized] internal float _startedAt = -1f;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get => _startedAt >= 0f; set { if (value && _startedAt < 0f) _startedAt = Time.time; else if (!value) _startedAt = -1f; } }
		public float length => clip ? clip.length : 0f;
		public float time
		{
			get => _startedAt < 0f ? 0f : (Time.time - _startedAt) * speed;
			set { if (_startedAt >= 0f) _startedAt = Time.time - (speed != 0f ? value / speed : 0f); }
		}
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }

		internal bool Playing
		{
			get
			{
				if (_startedAt < 0f) return false;
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : _owner.wrapMode;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
				// Plays through its length; a zero-length clip plays for the frame it was started in.
				if (Time.time - _startedAt <= length / Math.Max(Math.Abs(speed), 1e-6f)) return true;
				_startedAt = -1f;
				return false;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		AnimationClip _clip;

		// Like the serialized data of a scene object, a new Animation holds one blank clip.
		public Animation()
		{
			clip = new AnimationClip { name = "Default Take" };
		}

		public AnimationClip clip
		{
			get => _clip;
			set { _clip = value; if (value && GetState(value.name) == null) AddClip(value, value.name); }
		}

		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name] => GetState(name);

		AnimationState GetState(string name)
		{
			foreach (var s in _states) if (s.name == name) return s;
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (!clip) return;
			AnimationState s = GetState(newName);
			if (s == null) _states.Add(s = new AnimationState { _owner = this, name = newName });
			s.clip = clip;
		}

		public bool Play() => Play(PlayMode.StopSameLayer);

		public bool Play(PlayMode mode) => _clip && Play(_clip.name, mode);

		public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = GetState(animation);
			if (s == null || !isActiveAndEnabled) return false;
			foreach (var o in _states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o._startedAt = -1f;
			s._startedAt = Time.time;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored, so the state starts at once and the others stop as mode says,
		/// whereas Unity blends the weights over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);

		public void Stop() { foreach (var s in _states) s._startedAt = -1f; }

		public void Stop(string name) { AnimationState s = GetState(name); if (s != null) s._startedAt = -1f; }

		public bool isPlaying
		{
			get
			{
				bool any = false;
				foreach (var s in _states) any |= s.Playing;
				return any;
			}
		}

		public IEnumerator GetEnumerator() => new List<AnimationState>(_states).GetEnumerator();
	}
}
