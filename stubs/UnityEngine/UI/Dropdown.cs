// Stand-in for the Unity engine: UnityEngine.UI.Dropdown (options list, value with onValueChanged, caption refresh;
// the pop-up list is not built: Show/Hide only mark it open or closed).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

			public string text { get; set; }
			public Sprite image { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		private List<OptionData> m_Options = new List<OptionData>();
		private int m_Value;

		public RectTransform template { get; set; }
		public Text captionText { get; set; }
		public Image captionImage { get; set; }
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public bool IsExpanded { get; private set; }

		public List<OptionData> options { get => m_Options; set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }

		/// <summary>The selected option's index, clamped to the options; a new value raises onValueChanged.</summary>
		public int value { get => m_Value; set => Set(value, true); }

		public void SetValueWithoutNotify(int input) => Set(input, false);

		private void Set(int input, bool sendCallback)
		{
			if (m_Options.Count > 0) input = Mathf.Clamp(input, 0, m_Options.Count - 1);
			if (m_Value == input) return;
			m_Value = input;
			RefreshShownValue();
			if (sendCallback) onValueChanged.Invoke(m_Value);
		}

		/// <summary>Shows the selected option's text and image in the caption.</summary>
		public void RefreshShownValue()
		{
			OptionData data = m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
			if (captionText != null) captionText.text = data != null && data.text != null ? data.text : "";
			if (captionImage != null)
			{
				captionImage.sprite = data?.image;
				captionImage.enabled = captionImage.sprite != null;
			}
		}

		public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
		public void AddOptions(List<string> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
		public void AddOptions(List<Sprite> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }

		/// <summary>Removes all options and resets value to 0 without raising onValueChanged.</summary>
		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		protected override void Start() { base.Start(); RefreshShownValue(); }

		public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
		public void Hide() { IsExpanded = false; }

		public virtual void OnPointerClick(PointerEventData eventData) => Show();
		public virtual void OnSubmit(BaseEventData eventData) => Show();
	}
}
