// Stand-in for the Unity engine: UnityEngine.UI.Toggle and ToggleGroup (isOn with onValueChanged, a click flips it,
// a group keeps at most one toggle on and, unless allowSwitchOff, at least one).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		private bool m_IsOn;
		private ToggleGroup m_Group;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public ToggleGroup group
		{
			get => m_Group;
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn) m_Group.NotifyToggleOn(this);
				}
			}
		}

		/// <summary>Setting a new value raises onValueChanged; in a group, turning one on turns the others off.</summary>
		public bool isOn { get => m_IsOn; set => Set(value, true); }

		public void SetIsOnWithoutNotify(bool value) => Set(value, false);

		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			bool grouped = m_Group != null && m_Group.isActiveAndEnabled && IsActive();
			// A group that may not be switched off keeps its last toggle on.
			if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this)) return;
			m_IsOn = value;
			if (value && grouped) m_Group.NotifyToggleOn(this, sendCallback);
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
				if (m_IsOn && m_Group.isActiveAndEnabled) m_Group.NotifyToggleOn(this, false);
			}
		}

		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		private void Flip()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Flip();
		}

		public virtual void OnSubmit(BaseEventData eventData) => Flip();
	}

	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour
	{
		[NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

		/// <summary>Turns every other toggle of the group off.</summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			foreach (var t in m_Toggles.ToArray())
			{
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
		}

		internal bool AnyOtherToggleOn(Toggle toggle)
		{
			foreach (var t in m_Toggles) if (t != toggle && t.isOn) return true;
			return false;
		}

		public bool AnyTogglesOn()
		{
			foreach (var t in m_Toggles) if (t.isOn) return true;
			return false;
		}

		public Toggle GetFirstActiveToggle()
		{
			foreach (var t in m_Toggles) if (t.isOn) return t;
			return null;
		}

		/// <summary>Without allowSwitchOff, a group with toggles has exactly one on: the first if none is.</summary>
		public void EnsureValidState()
		{
			if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count > 0)
			{
				m_Toggles[0].isOn = true;
				NotifyToggleOn(m_Toggles[0]);
			}
			var on = GetFirstActiveToggle();
			if (on != null) NotifyToggleOn(on);
		}

		protected override void Start() => EnsureValidState();
		protected override void OnEnable() => EnsureValidState();
	}
}
