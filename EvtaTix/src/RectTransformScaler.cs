/*
 * Scales a RectTransform by screen orientation: LandscapeLeft uses _landscapeScale and every other
 * orientation uses _portraitScale. Start caches the starting sizeDelta, subscribes to orientation
 * changes, and applies the parent GameCanvas orientation when there is one. Handlers only record
 * the scale and raise a flag, and the next Update applies it once.
 */
using EvtaTix.Utilities;
using UnityEngine;

public class RectTransformScaler : MonoBehaviour {
    [SerializeField] bool _setHorizontalSize;
    [SerializeField] bool _setVerticalSize;
    [SerializeField] float _landscapeScale = 1.0f;
    [SerializeField] float _portraitScale = 1.0f;

    RectTransform _rectTransform;
    /// <summary>
    /// Restored before every rescale so that repeated orientation changes don't compound the size.
    /// </summary>
    Vector2 _origionalSizeDelta;
    bool _update;
    float _scale = 1.0f;
    float _previousScale = 1.0f;

    void Start() {
        _rectTransform = GetComponent<RectTransform>();

        _origionalSizeDelta = _rectTransform.sizeDelta;

        Events.Instance.AddListener<UIOrientationChangedEvent>(OnOrientationEventChanged);

        GameCanvas gameCanvas = GetComponentInParent<GameCanvas>();
        if (gameCanvas != null) {
            UpdateScale(gameCanvas.CurrentOrientation);
        }
    }

    void OnDestroy() {
        Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnOrientationEventChanged);
    }

    void Update() {
        if (_update) {
            _update = false;
            ScaleRectTransform(_scale);
        }
    }

    void OnOrientationEventChanged(UIOrientationChangedEvent msg) {
        UpdateScale(msg.NewOrientation);
    }

    void UpdateScale(ScreenOrientation orientation) {
        if (orientation == ScreenOrientation.LandscapeLeft) {
            _scale = _landscapeScale;
        } else {
            _scale = _portraitScale;
        }
        _update = true;
    }

    void ScaleRectTransform(float scale) {
        // Rejects zero and negatives, which also keeps the divisions below from dividing by zero.
        if (scale <= 0) {
            DebugLog.LogError("ERROR - Invalid scale: " + scale);
            return;
        }

        _rectTransform.localScale = new Vector3(scale, scale, 1);
        _rectTransform.sizeDelta = _origionalSizeDelta;

        if (_setHorizontalSize) {
            // Dividing by the scale keeps the on-screen width. For example, a width of 800 at
            // scale 2 becomes 400, which still draws as 800.
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _rectTransform.rect.width / scale);
        }

        if (_setVerticalSize) {
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _rectTransform.rect.height / scale);
        }

        // Rescales the position relative to the last applied scale. For example, 100 at scale 1
        // becomes 50 at 0.5 and 100 again on the return to 1.
        _rectTransform.anchoredPosition = _rectTransform.anchoredPosition / _previousScale * scale;
        _previousScale = scale;
    }
}
