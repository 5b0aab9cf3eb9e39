// Stand-in for Prime31 StateKit (asset-store package): SKStateMachine<T> and SKState<T>, a plain state machine
// whose states share one context object.
using System;
using System.Collections.Generic;

namespace Prime31.StateKit
{
    public abstract class SKState<T>
    {
        protected SKStateMachine<T> _machine;
        protected T _context;

        public void setMachineAndContext(SKStateMachine<T> machine, T context)
        {
            _machine = machine;
            _context = context;
        }

        // Called when the machine enters this state.
        public virtual void begin() { }

        // Called each update before update(); the place to decide on a state change.
        public virtual void reason() { }

        public abstract void update(float deltaTime);

        // Called when the machine leaves this state.
        public virtual void end() { }
    }

    public sealed class SKStateMachine<T>
    {
        readonly T _context;
        readonly Dictionary<Type, SKState<T>> _states = new Dictionary<Type, SKState<T>>();
        SKState<T> _currentState;

        // Raised after each change of state (currentState and previousState are already set).
        public event Action onStateChanged;

        public SKState<T> currentState { get { return _currentState; } }
        public SKState<T> previousState { get; private set; }

        public SKStateMachine(T context, SKState<T> initialState)
        {
            _context = context;
            addState(initialState);
            _currentState = initialState;
            _currentState.begin();
        }

        public void addState(SKState<T> state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            state.setMachineAndContext(this, _context);
            _states[state.GetType()] = state;
        }

        public void update(float deltaTime)
        {
            _currentState.reason();
            _currentState.update(deltaTime);
        }

        // Ends the current state, begins the state of type R and returns it; asking for the current state
        // changes nothing.
        public R changeState<R>() where R : SKState<T>
        {
            Type type = typeof(R);
            if (_currentState != null && _currentState.GetType() == type)
                return (R)_currentState;
            SKState<T> next;
            if (!_states.TryGetValue(type, out next))
                throw new InvalidOperationException("SKStateMachine: state " + type.Name + " was never added (addState)");
            if (_currentState != null) _currentState.end();
            previousState = _currentState;
            _currentState = next;
            _currentState.begin();
            if (onStateChanged != null) onStateChanged();
            return (R)next;
        }
    }
}
