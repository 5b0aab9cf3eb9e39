/*
 * Each frame raises at most one TouchEvent: from the first finger while any finger is down,
 * otherwise from the left mouse button acting as a single touch. Nothing is raised before Init or
 * while the UI blocks raycasts.
 */
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Turns the player's touches (or, without touches, the left mouse button) into TouchEvents at
    /// the touched point of the board's world.
    /// </summary>
    public class ControlManager : SingletonGameObject<ControlManager>
    {
        bool _enabled;
        Vector3 _lastMousePosition;

        public void Init()
        {
            _enabled = true;
            // Seeding the last mouse position keeps the first held frame from reading as Moved.
            _lastMousePosition = Input.mousePosition;
        }

        void Update()
        {
            // Behind the raycast blocker (an open pause menu) the board takes no touch.
            if (!_enabled || SingletonGameObject<UIManager>.Instance.IsRaycastBlocking)
            {
                return;
            }

            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                RaiseTouch(touch.position, touch.phase, Input.touchCount);
                // Returning here skips the mouse, so its last position is not updated while
                // fingers are down.
                return;
            }

            Vector3 mousePosition = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                RaiseTouch(mousePosition, TouchPhase.Began, 1);
            }
            else if (Input.GetMouseButton(0))
            {
                // Held with no movement since the last frame gives Stationary.
                RaiseTouch(mousePosition, mousePosition != _lastMousePosition ? TouchPhase.Moved : TouchPhase.Stationary, 1);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // On release no button is held any more, so the count is 0.
                RaiseTouch(mousePosition, TouchPhase.Ended, 0);
            }
            _lastMousePosition = mousePosition;
        }

        void RaiseTouch(Vector3 screenPosition, TouchPhase phase, int touchCount)
        {
            Vector3 point = Camera.main != null ? Camera.main.ScreenToWorldPoint(screenPosition) : screenPosition;
            // Puts the point on the z = 0 plane, whatever depth the camera conversion gave.
            point.z = 0f;
            Events.Instance.Raise(new TouchEvent
            {
                TouchPoint = point,
                TouchState = phase,
                TouchCount = touchCount
            });
        }
    }
}
