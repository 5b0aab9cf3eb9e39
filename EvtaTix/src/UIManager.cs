using System.Collections.Generic;
using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// Keeps the stack of open popups on the game canvas, the widgets added into popups, the raycast
/// blocker and the orientation lock.
/// </summary>
public class UIManager : PersistentSingletonGameObject<UIManager>
{
    [SerializeField]
    private RaycastBlocker _raycastBlocker;

    private readonly List<PopupController> _popups = new List<PopupController>();
    private readonly List<GameObject> _raycastBlockingRequests = new List<GameObject>();

    public int PopupCount { get { return _popups.Count; } }

    public bool IsRaycastBlocking { get { return _raycastBlockingRequests.Count > 0; } }

    /// <summary>
    /// Creates the popup under parent, or on the game canvas when parent is null, on top of the
    /// popup stack. A modal popup brings the canvas scrim up behind it.
    /// </summary>
    public T OpenPopup<T>(GameObject parent = null, bool isModal = false) where T : PopupController
    {
        Transform parentTransform = parent != null ? parent.transform : GameCanvas.Instance.transform;
        if (isModal)
        {
            GameCanvas.Instance.SetScrimAsLastSibling();
        }

        T popup = AddComponent<T>(parentTransform.gameObject);
        _popups.Add(popup);
        Events.Instance.Raise(new PopupEvent(popup, PopupEvent.EventType.OpenPopup));
        return popup;
    }

    public void ClosePopup(PopupController popup)
    {
        if (!_popups.Remove(popup))
        {
            DebugLog.LogWarning("Closing a popup that is not open: " + (popup != null ? popup.name : "null"));
        }

        Events.Instance.Raise(new PopupEvent(popup, PopupEvent.EventType.ClosePopup));
        if (popup != null)
        {
            Destroy(popup.gameObject);
        }
    }

    public void ClosePopupsOfType<T>() where T : PopupController
    {
        foreach (PopupController popup in _popups.ToArray())
        {
            if (popup is T)
            {
                ClosePopup(popup);
            }
        }
    }

    public bool IsPopupOnTop(PopupController popup)
    {
        return _popups.Count > 0 && _popups[_popups.Count - 1] == popup;
    }

    public T AddWidget<T>(GameObject widgetRoot) where T : WidgetController
    {
        return AddComponent<T>(widgetRoot);
    }

    public void RemoveWidget(WidgetController widget)
    {
        if (widget != null)
        {
            Destroy(widget.gameObject);
        }
    }

    /// <summary>
    /// Creates a new child of parent, named after T, that holds T: a copy of the prefab named
    /// after T where there is one.
    /// </summary>
    public T AddComponent<T>(GameObject parent) where T : Component
    {
        T prefab = Resources.Load<T>(typeof(T).Name);
        if (prefab != null)
        {
            T copy = Instantiate(prefab, parent.transform, false);
            copy.name = typeof(T).Name;
            return copy;
        }

        GameObject child = new GameObject(typeof(T).Name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    /// <summary>
    /// The blocker shows while at least one requester holds it.
    /// </summary>
    public void RequestRaycastBlocking(GameObject requester)
    {
        if (_raycastBlockingRequests.Contains(requester))
        {
            return;
        }

        _raycastBlockingRequests.Add(requester);
        if (_raycastBlockingRequests.Count == 1)
        {
            _raycastBlocker.gameObject.SetActive(true);
            _raycastBlocker.Init();
        }
    }

    public void ReleaseRaycastBlocking(GameObject requester)
    {
        if (_raycastBlockingRequests.Remove(requester) && _raycastBlockingRequests.Count == 0)
        {
            _raycastBlocker.Hide();
        }
    }

    /// <summary>
    /// Locks the screen to the orientation it has now.
    /// </summary>
    public void DisableAllOrientation()
    {
        Screen.orientation = Screen.width > Screen.height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }

    public void EnableAllOrientation()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
}
