// Stand-in for the Unity engine: Animator, RuntimeAnimatorController, StateMachineBehaviour and the animator info structs.
// There is no animation data: an Animator keeps the parameters it is told and runs a plain state machine.
// A trigger, Play or CrossFade enters the state of that name; a state that is not looping ends after its
// length (0 without a clip: it lasts one frame) and the animator goes on to the state's `next` or back
// to the controller's default state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
	public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

	[Serializable]
	public class AnimatorControllerParameter
	{
		public string name = "";
		public AnimatorControllerParameterType type = AnimatorControllerParameterType.Trigger;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
	}

	public struct AnimatorStateInfo
	{
		internal string _name;
		internal float _length, _normalizedTime, _speed;
		internal bool _loop;

		public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
		public float length => _length;
		public float normalizedTime => _normalizedTime;
		public float speed => _speed;
		public bool loop => _loop;
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip _clip;
		internal float _weight;
		public AnimationClip clip => _clip;
		public float weight => _weight;
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class RuntimeAnimatorController : Object
	{
		public RuntimeAnimatorController() { }

		// --- Stand-in: what the controller asset would hold. ---
		public class State
		{
			public string name;
			public AnimationClip clip;
			public float length;          // used when there is no clip
			public bool loop;
			public string next;           // entered when a non-looping state ends (null: the default state)
			public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
			public float Length => clip ? clip.length : length;
		}

		public class Transition
		{
			public string from;           // null: from any state
			public string to;
			public string parameter;
			public AnimatorConditionMode mode = AnimatorConditionMode.If;
			public float threshold;
		}

		public string defaultState = "Init";
		public readonly List<AnimatorControllerParameter> declaredParameters = new List<AnimatorControllerParameter>();
		public readonly Dictionary<string, State> states = new Dictionary<string, State>();
		public readonly List<Transition> transitions = new List<Transition>();
		public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); // on every state

		// --- end of the stand-in part ---
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> _hashNames = new Dictionary<int, string>();
		static readonly RuntimeAnimatorController _blank = new RuntimeAnimatorController { name = "(none)" };

		RuntimeAnimatorController _controller;
		readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		readonly HashSet<string> _triggers = new HashSet<string>();
		// Run-time state: an instantiated copy starts afresh in the default state.
		[NonSerialized] string _state;
		[NonSerialized] float _stateTime;      // seconds spent in the current state (scaled by speed)
		[NonSerialized] int _stateFrame;       // Time.frameCount when the state was entered
		[NonSerialized] float _lastClock = -1f;
		[NonSerialized] bool _inAdvance;
		[NonSerialized] string _pendingPlay;
		[NonSerialized] float _pendingTime;

		public Animator() { }

		/// <summary>
		/// An id not in _hashNames becomes the name "#" followed by the id, so it reaches no
		/// parameter or state set under a string name; in Unity, a hash from StringToHash reaches
		/// the same parameter as its string name.
		/// </summary>
		static string HashName(int id) { lock (_hashNames) return _hashNames.TryGetValue(id, out string n) ? n : "#" + id; }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get => _controller;
			set
			{
				_controller = value;
				_parameters.Clear();
				_parameters.AddRange(Ctrl.declaredParameters);
				Rebind();
			}
		}

		RuntimeAnimatorController Ctrl => _controller ? _controller : _blank;

		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }

		public AnimatorControllerParameter[] parameters => _parameters.ToArray();
		public int parameterCount => _parameters.Count;
		public AnimatorControllerParameter GetParameter(int index) => _parameters[index];

		// Back to the default state, parameters to their defaults.
		public void Rebind()
		{
			_floats.Clear(); _ints.Clear(); _bools.Clear(); _triggers.Clear();
			foreach (var p in _parameters)
			{
				if (p.type == AnimatorControllerParameterType.Float) _floats[p.name] = p.defaultFloat;
				if (p.type == AnimatorControllerParameterType.Int) _ints[p.name] = p.defaultInt;
				if (p.type == AnimatorControllerParameterType.Bool) _bools[p.name] = p.defaultBool;
			}
			_state = null;
			_pendingPlay = null;
			_lastClock = -1f;
		}

		AnimatorControllerParameter Param(string name, AnimatorControllerParameterType type)
		{
			foreach (var p in _parameters) if (p.name == name) return p;
			// Keeps what it is told: a parameter the controller did not declare is added.
			var np = new AnimatorControllerParameter { name = name, type = type };
			// Unity instead logs that the parameter does not exist and changes nothing.
			_parameters.Add(np);
			return np;
		}

		public void SetTrigger(string name) { Param(name, AnimatorControllerParameterType.Trigger); _triggers.Add(name); }
		public void SetTrigger(int id) => SetTrigger(HashName(id));
		public void SetBool(string name, bool value) { Param(name, AnimatorControllerParameterType.Bool); _bools[name] = value; }
		public void SetBool(int id, bool value) => SetBool(HashName(id), value);
		public bool GetBool(string name) => _triggers.Contains(name) || (_bools.TryGetValue(name, out bool v) && v);
		public bool GetBool(int id) => GetBool(HashName(id));
		public void SetInteger(string name, int value) { Param(name, AnimatorControllerParameterType.Int); _ints[name] = value; }
		public void SetInteger(int id, int value) => SetInteger(HashName(id), value);
		public int GetInteger(string name) => _ints.TryGetValue(name, out int v) ? v : 0;
		public int GetInteger(int id) => GetInteger(HashName(id));
		public void SetFloat(string name, float value) { Param(name, AnimatorControllerParameterType.Float); _floats[name] = value; }
		/// <summary>
		/// dampTime and deltaTime are ignored and the value is set at once, where Unity moves the
		/// parameter toward it with damping.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
		public void SetFloat(int id, float value) => SetFloat(HashName(id), value);
		public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
		public float GetFloat(int id) => GetFloat(HashName(id));

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		// Like a trigger, Play takes effect at the animator's next update (or query).
		public void Play(string stateName, int layer, float normalizedTime)
		{
			_pendingPlay = stateName;
			_pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(HashName(stateNameHash), layer, normalizedTime);
		/// <summary>
		/// The transition duration is dropped, so the state switches without a blend, unlike Unity,
		/// which crossfades over that normalized duration.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
		public void CrossFade(int stateHashName, float normalizedTransitionDuration) => Play(HashName(stateHashName));

		/// <summary>
		/// layerIndex is ignored, so every index reads the one state machine, whereas Unity keeps a
		/// separate state for each layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Advance(); return Info(); }

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			Advance();
			AnimationClip clip = _state != null && Ctrl.states.TryGetValue(_state, out var s) ? s.clip : null;
			return clip ? new[] { new AnimatorClipInfo { _clip = clip, _weight = 1f } } : new AnimatorClipInfo[0];
		}

		public void Update(float deltaTime) { _stateTime += deltaTime * speed; Step(); }

		// Called by the player loop when it updates engine components; queries also bring the state up to date.
		void Update() { Advance(); }

		void OnDisable() { if (!keepAnimatorControllerStateOnDisable) Rebind(); }

		float Length(string state) => state != null && Ctrl.states.TryGetValue(state, out var s) ? s.Length : 0f;
		bool Loops(string state) => state != null && Ctrl.states.TryGetValue(state, out var s) && s.loop;

		AnimatorStateInfo Info()
		{
			float len = Length(_state);
			return new AnimatorStateInfo
			{
				_name = _state,
				_length = len,
				_normalizedTime = len > 0f ? _stateTime / len : (Time.frameCount > _stateFrame ? 1f : 0f),
				_speed = speed,
				_loop = Loops(_state),
			};
		}

		/// <summary>
		/// AnimatePhysics reads Time.time just as Normal does, while Unity steps such an animator
		/// with the physics updates.
		/// </summary>
		float Clock => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;

		void Advance()
		{
			float now = Clock;
			if (_lastClock >= 0f && isActiveAndEnabled) _stateTime += (now - _lastClock) * speed;
			_lastClock = now;
			Step();
		}

		void Step()
		{
			if (_inAdvance) return;
			_inAdvance = true;
			try
			{
				if (!isActiveAndEnabled) return;
				if (_state == null) Enter(Ctrl.defaultState);
				if (_pendingPlay != null)
				{
					string play = _pendingPlay;
					_pendingPlay = null;
					Enter(play);
					_stateTime = _pendingTime * Length(play);
				}
				for (int guard = 0; guard < 16; guard++)
				{
					string target = NextState();
					if (target == null) break;
					Enter(target);
				}
				foreach (var b in BehavioursOf(_state)) if (b) b.OnStateUpdate(this, Info(), 0);
			}
			finally { _inAdvance = false; }
		}

		string NextState()
		{
			RuntimeAnimatorController c = Ctrl;
			foreach (var t in c.transitions)
			{
				if (t.from != null && t.from != _state) continue;
				if (t.from == null && t.to == _state) continue;
				if (!Holds(t)) continue;
				if (t.mode == AnimatorConditionMode.If) _triggers.Remove(t.parameter);
				return t.to;
			}
			// A trigger that no declared transition uses enters the state of its name.
			foreach (string trig in _triggers)
			{
				bool used = false;
				foreach (var t in c.transitions) if (t.parameter == trig) { used = true; break; }
				if (used) continue;
				_triggers.Remove(trig);
				return trig;
			}
			// A state that has played its length goes on (not before a later frame).
			if (!Loops(_state) && Time.frameCount > _stateFrame && _stateTime >= Length(_state))
			{
				string next = c.states.TryGetValue(_state, out var s) && s.next != null ? s.next : c.defaultState;
				if (next != _state) return next;
			}
			return null;
		}

		bool Holds(RuntimeAnimatorController.Transition t)
		{
			string p = t.parameter;
			if (p == null) return false;
			switch (t.mode)
			{
				case AnimatorConditionMode.If: return GetBool(p);
				case AnimatorConditionMode.IfNot: return !GetBool(p);
				case AnimatorConditionMode.Greater: return (_ints.ContainsKey(p) ? GetInteger(p) : GetFloat(p)) > t.threshold;
				case AnimatorConditionMode.Less: return (_ints.ContainsKey(p) ? GetInteger(p) : GetFloat(p)) < t.threshold;
				case AnimatorConditionMode.Equals: return GetInteger(p) == (int)t.threshold;
				case AnimatorConditionMode.NotEqual: return GetInteger(p) != (int)t.threshold;
			}
			return false;
		}

		IEnumerable<StateMachineBehaviour> BehavioursOf(string state)
		{
			var list = new List<StateMachineBehaviour>(Ctrl.behaviours);
			if (state != null && Ctrl.states.TryGetValue(state, out var s)) list.AddRange(s.behaviours);
			return list;
		}

		void Enter(string state)
		{
			if (_state != null)
			{
				AnimatorStateInfo old = Info();
				foreach (var b in BehavioursOf(_state)) if (b) b.OnStateExit(this, old, 0);
			}
			_state = state;
			_stateTime = 0f;
			_stateFrame = Time.frameCount;
			AnimatorStateInfo info = Info();
			foreach (var b in BehavioursOf(_state)) if (b) b.OnStateEnter(this, info, 0);
		}
	}
}
