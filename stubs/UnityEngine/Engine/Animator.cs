// Stand-in for the Unity engine: Animator, RuntimeAnimatorController, StateMachineBehaviour and the animator info structs.
// There is no animation data: an Animator keeps the parameters it is told and runs a plain state machine.
// A trigger, Play or CrossFade enters the state of that name; a state that is not looping ends after its
// length (0 without a clip: it lasts one frame) and the animator goes on to the state's `next` or back
// to the controller's default state. A controller may declare states, transitions and behaviours
// (RuntimeAnimatorController.AddState/AddTransition/AddBehaviour) in place of the controller asset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
	public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

	[Serializable]
	public class AnimatorControllerParameter
	{
		public string name = "";
		public AnimatorControllerParameterType type = AnimatorControllerParameterType.Trigger;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
		public int nameHash => Animator.StringToHash(name);
	}

	public struct AnimatorStateInfo
	{
		internal string _name;
		internal float _length, _normalizedTime, _speed;
		internal bool _loop;

		public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
		public int fullPathHash => Animator.StringToHash("Base Layer." + _name);
		public int shortNameHash => Animator.StringToHash(_name ?? "");
		public int nameHash => fullPathHash;
		public int tagHash => 0;
		public bool IsTag(string tag) => false;
		public float length => _length;
		public float normalizedTime => _normalizedTime;
		public float speed => _speed;
		public float speedMultiplier => 1f;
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
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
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

		public State AddState(string name, float length = 0f, bool loop = false, string next = null)
		{
			var s = new State { name = name, length = length, loop = loop, next = next };
			states[name] = s;
			return s;
		}

		public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
		{
			var p = new AnimatorControllerParameter { name = name, type = type };
			declaredParameters.Add(p);
			return p;
		}

		public Transition AddTransition(string from, string to, string parameter, AnimatorConditionMode mode = AnimatorConditionMode.If, float threshold = 0f)
		{
			var t = new Transition { from = from, to = to, parameter = parameter, mode = mode, threshold = threshold };
			transitions.Add(t);
			return t;
		}

		public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
		{
			if (stateName == null) behaviours.Add(behaviour);
			else
			{
				if (!states.TryGetValue(stateName, out State s)) s = AddState(stateName);
				s.behaviours.Add(behaviour);
			}
		}
		// --- end of the stand-in part ---

		public AnimationClip[] animationClips
		{
			get
			{
				var list = new List<AnimationClip>();
				foreach (var s in states.Values) if (s.clip) list.Add(s.clip);
				return list.ToArray();
			}
		}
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

		// Unity's name hash (CRC-32 of the UTF-8 string); the name is remembered for the int overloads.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			int h = (int)~crc;
			lock (_hashNames) _hashNames[h] = name ?? "";
			return h;
		}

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
		public AnimatorCullingMode cullingMode { get; set; }
		public bool applyRootMotion { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public bool isInitialized => true;
		public bool hasBoundPlayables => _controller;
		public int layerCount => 1;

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
			_parameters.Add(np);
			return np;
		}

		public void SetTrigger(string name) { Param(name, AnimatorControllerParameterType.Trigger); _triggers.Add(name); }
		public void SetTrigger(int id) => SetTrigger(HashName(id));
		public void ResetTrigger(string name) { _triggers.Remove(name); }
		public void ResetTrigger(int id) => ResetTrigger(HashName(id));
		public void SetBool(string name, bool value) { Param(name, AnimatorControllerParameterType.Bool); _bools[name] = value; }
		public void SetBool(int id, bool value) => SetBool(HashName(id), value);
		public bool GetBool(string name) => _triggers.Contains(name) || (_bools.TryGetValue(name, out bool v) && v);
		public bool GetBool(int id) => GetBool(HashName(id));
		public void SetInteger(string name, int value) { Param(name, AnimatorControllerParameterType.Int); _ints[name] = value; }
		public void SetInteger(int id, int value) => SetInteger(HashName(id), value);
		public int GetInteger(string name) => _ints.TryGetValue(name, out int v) ? v : 0;
		public int GetInteger(int id) => GetInteger(HashName(id));
		public void SetFloat(string name, float value) { Param(name, AnimatorControllerParameterType.Float); _floats[name] = value; }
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
		public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
		public void CrossFade(int stateHashName, float normalizedTransitionDuration) => Play(HashName(stateHashName));
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Advance(); return Info(); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
		public bool IsInTransition(int layerIndex) => false;
		public string GetLayerName(int layerIndex) => "Base Layer";
		public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
		public float GetLayerWeight(int layerIndex) => 1f;
		public void SetLayerWeight(int layerIndex, float weight) { }

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			Advance();
			AnimationClip clip = _state != null && Ctrl.states.TryGetValue(_state, out var s) ? s.clip : null;
			return clip ? new[] { new AnimatorClipInfo { _clip = clip, _weight = 1f } } : new AnimatorClipInfo[0];
		}
		public int GetCurrentAnimatorClipInfoCount(int layerIndex) => GetCurrentAnimatorClipInfo(layerIndex).Length;
		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (var b in AllBehaviours()) if (b is T t) return t;
			return null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			var list = new List<T>();
			foreach (var b in AllBehaviours()) if (b is T t) list.Add(t);
			return list.ToArray();
		}

		IEnumerable<StateMachineBehaviour> AllBehaviours()
		{
			foreach (var b in Ctrl.behaviours) yield return b;
			foreach (var s in Ctrl.states.Values) foreach (var b in s.behaviours) yield return b;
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
