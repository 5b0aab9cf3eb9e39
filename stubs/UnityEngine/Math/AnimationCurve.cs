// Stand-in for the Unity engine: UnityEngine.AnimationCurve, Keyframe and WrapMode (cubic Hermite curve evaluation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1,
	}

	/// <summary>
	/// Unity's weightedMode, inWeight and outWeight are absent, so every segment here evaluates as
	/// an unweighted cubic Hermite.
	/// </summary>
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	/// <summary>
	/// Unity's AddKey, MoveKey, RemoveKey, SmoothTangents and the Linear and Constant factories are
	/// absent here, so keys can only be replaced all at once through the keys property.
	/// </summary>
	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public Keyframe[] keys
		{
			get => _keys.ToArray();
			set
			{
				_keys = new List<Keyframe>(value ?? Array.Empty<Keyframe>());
				_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length => _keys.Count;

		public Keyframe this[int index] => _keys[index];

		public float Evaluate(float time)
		{
			int n = _keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return _keys[0].value;
			float start = _keys[0].time, end = _keys[n - 1].time, span = end - start;
			if (time < start) time = Wrap(time, start, span, preWrapMode);
			else if (time > end) time = Wrap(time, start, span, postWrapMode);
			if (time <= start) return _keys[0].value;
			if (time >= end) return _keys[n - 1].value;
			int i = 1;
			while (_keys[i].time < time) i++;
			Keyframe k0 = _keys[i - 1], k1 = _keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
				default: return time; // Clamp / ClampForever / Default: the end key's value
			}
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public bool Equals(AnimationCurve other)
		{
			if (other is null) return false;
			if (ReferenceEquals(this, other)) return true;
			if (other._keys.Count != _keys.Count || other.preWrapMode != preWrapMode || other.postWrapMode != postWrapMode) return false;
			for (int i = 0; i < _keys.Count; i++) if (!_keys[i].Equals(other._keys[i])) return false;
			return true;
		}

		public override bool Equals(object obj) => obj is AnimationCurve c && Equals(c);
		public override int GetHashCode() => _keys.Count;
	}
}
