// Stand-in for the Unity engine: UnityEngine.RectTransform (anchors, pivot, sizeDelta, anchoredPosition, rect).
// A root Canvas's RectTransform is driven by the screen: its rect is the screen size and its position the
// screen centre, so UI world positions are screen pixels.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 _sizeDelta = new Vector2(100f, 100f), _anchoredPosition;
        internal Vector2 _lastRootSize;   // the screen size last announced to a root canvas

        RectTransform() { }

        // True for the RectTransform of a root Canvas that is not in world space.
        internal bool IsRootCanvas
        {
            get
            {
                Canvas c = _gameObject != null ? _gameObject.GetComponent<Canvas>() : null;
                return c != null && c.renderMode != RenderMode.WorldSpace && c.isRootCanvas;
            }
        }

        Rect ParentRect { get { RectTransform p = _parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); } }

        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                                   pr.y + pr.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
            }
        }

        internal override Vector3 LocalPos
        {
            get
            {
                if (IsRootCanvas) return new Vector3(Screen.width * _pivot.x, Screen.height * _pivot.y, _localPosition.z);
                Vector2 a = AnchorReference;
                return new Vector3(a.x + _anchoredPosition.x, a.y + _anchoredPosition.y, _localPosition.z);
            }
            set
            {
                Vector2 a = AnchorReference;
                _anchoredPosition = new Vector2(value.x - a.x, value.y - a.y);
                _localPosition = new Vector3(0f, 0f, value.z);
            }
        }

        Vector2 Size
        {
            get
            {
                if (IsRootCanvas) return new Vector2(Screen.width, Screen.height);
                Rect pr = ParentRect;
                return new Vector2(pr.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, pr.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
            }
        }

        public Rect rect { get { Vector2 s = Size; return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y); } }

        public Vector2 sizeDelta
        {
            get { return IsRootCanvas ? new Vector2(Screen.width, Screen.height) : _sizeDelta; }
            set { Change(() => _sizeDelta = value); }
        }
        public Vector2 anchoredPosition
        {
            get { return IsRootCanvas ? Vector2.zero : _anchoredPosition; }
            set { _anchoredPosition = value; }
        }
        public Vector2 pivot { get { return _pivot; } set { Change(() => _pivot = value); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Rect pr = ParentRect;
            float parentSize = i == 0 ? pr.width : pr.height;
            Vector2 s = _sizeDelta;
            s[i] = size - parentSize * (_anchorMax[i] - _anchorMin[i]);
            sizeDelta = s;
        }

        // Applies a change and, if the size changed, raises OnRectTransformDimensionsChange here and below.
        void Change(Action apply)
        {
            Vector2 before = Size;
            apply();
            if (Size != before) World.DimensionsChanged(this);
        }
    }
}
