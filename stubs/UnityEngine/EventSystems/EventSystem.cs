// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem (the current event system and the selected
// object), plus host helpers the player uses in place of a pointer over the rendered screen: SimulateClick
// and SimulateType.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		// The selection when the scene has no EventSystem component, so clicks still select.
		private static GameObject s_SelectedWithoutSystem;
		private static bool s_Selecting;

		private GameObject m_CurrentSelected;

		public static EventSystem current
		{
			get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
			set { if (value == null) return; s_Systems.Remove(value); s_Systems.Insert(0, value); }
		}

		public bool alreadySelecting => s_Selecting;

		protected override void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); }

		internal static GameObject GetSelected(EventSystem es) => es != null ? es.m_CurrentSelected : s_SelectedWithoutSystem;

		internal static void SetSelected(EventSystem es, GameObject selected, BaseEventData data)
		{
			if (s_Selecting) return;
			var old = GetSelected(es);
			if (old == selected) return;
			s_Selecting = true;
			try
			{
				ExecuteEvents.Execute(old, data, ExecuteEvents.deselectHandler);
				if (es != null) es.m_CurrentSelected = selected; else s_SelectedWithoutSystem = selected;
				ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
			}
			finally { s_Selecting = false; }
		}

		// ---------------------------------------------------------------- host helpers (not Unity API)

		private static GameObject s_LastClickObject;
		private static float s_LastClickTime = -10f;
		private static int s_LastClickCount;

		/// <summary>
		/// True if a pointer could reach target: it is active in the hierarchy and no enabled CanvasGroup on it or
		/// its parents (up to one with ignoreParentGroups) has blocksRaycasts off.
		/// </summary>
		public static bool IsReachable(GameObject target)
		{
			if (target == null || !target.activeInHierarchy) return false;
			for (var t = target.transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.blocksRaycasts) return false;
					if (g.ignoreParentGroups) stop = true;
				}
				if (stop) break;
			}
			return true;
		}

		private static PointerEventData NewPointer(GameObject target, Vector2 position)
		{
			var data = new PointerEventData(current)
			{
				pointerId = -1,
				button = PointerEventData.InputButton.Left,
				position = position,
				pressPosition = position,
				pointerEnter = target,
				useDragThreshold = true,
			};
			data.pointerCurrentRaycast = new RaycastResult { gameObject = target, worldPosition = target.transform.position, screenPosition = position };
			data.pointerPressRaycast = data.pointerCurrentRaycast;
			return data;
		}

		private static Vector2 ScreenPositionOf(GameObject go)
		{
			var p = go.transform.position;
			return new Vector2(p.x, p.y);
		}

		// Pointer down on target as the input module does: deselect when the press lands outside the selected object's
		// select handler, send pointer-down up the parents, and remember the pressed object.
		private static void Press(PointerEventData data, GameObject target)
		{
			var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
			if (selectHandler != GetSelected(current)) SetSelected(current, null, data);

			data.eligibleForClick = true;
			data.delta = Vector2.zero;
			data.dragging = false;
			data.pressPosition = data.position;

			var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);

			float now = Time.unscaledTime;
			data.clickCount = pressed != null && pressed == s_LastClickObject && now - s_LastClickTime < 0.3f ? s_LastClickCount + 1 : 1;
			data.clickTime = now;
			data.pointerPress = pressed;
			data.rawPointerPress = target;
		}

		// Pointer up: pointer-up to the pressed object, then a click if the press and release land on the same click handler.
		private static bool Release(PointerEventData data, GameObject target)
		{
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			bool clicked = false;
			if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
			{
				data.pointerClick = clickHandler;
				clicked = ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
				s_LastClickObject = clickHandler;
				s_LastClickTime = data.clickTime;
				s_LastClickCount = data.clickCount;
			}
			data.eligibleForClick = false;
			data.pointerPress = null;
			data.rawPointerPress = null;
			return clicked;
		}

		/// <summary>
		/// Host helper: a tap on target. Sends pointer-down to the first object from target up its parents with an
		/// IPointerDownHandler (a Selectable selects itself there when interactable), pointer-up to it, and pointer-click
		/// to the first object with an IPointerClickHandler (Button -> onClick, Toggle -> flips isOn). A Button or Toggle
		/// that is not interactable ignores it. Returns true if a click handler received the click; false when target is
		/// null, inactive, behind a CanvasGroup with blocksRaycasts off, or nothing handles a click.
		/// </summary>
		public static bool SimulateClick(GameObject target)
		{
			if (!IsReachable(target)) return false;
			var data = NewPointer(target, ScreenPositionOf(target));
			Press(data, target);
			return Release(data, target);
		}

		/// <summary>
		/// Host helper: typing into the InputField on target (or its parents): clicks it to select and focus it, sets
		/// the text (limited by characterLimit and contentType; raises onValueChanged when it changes), then ends the
		/// edit (onEndEdit with the final text). False if there is no active, interactable, writable InputField.
		/// </summary>
		public static bool SimulateType(GameObject target, string text)
		{
			if (!IsReachable(target)) return false;
			var field = target.GetComponentInParent<InputField>();
			if (field == null || !field.IsActive() || !field.IsInteractable() || field.readOnly) return false;
			SimulateClick(field.gameObject);
			field.ActivateInputField();
			field.HostType(text ?? "");
			field.DeactivateInputField();
			return true;
		}
	}
}
