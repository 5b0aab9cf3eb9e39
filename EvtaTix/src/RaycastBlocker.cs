/*
 * Fades a blocking image in and out with LeanTween and reports clicks on it. Awake records the
 * image's colour and starts it transparent. Init cancels any tween running on this object and
 * fades up over _fadeTime, Hide fades back and deactivates the object when done, and each click
 * raises RaycastBlockerTouchEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastBlocker : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler {
    [SerializeField] Image _raycastImage;

    [SerializeField] float _fadeTime;

    Color _originalColor;
    Color _transparentColor;

    void Awake() {
        _originalColor = _raycastImage.color;
        // Only alpha differs, so the tweens change visibility without shifting the tint.
        _transparentColor = new Color(_originalColor.r, _originalColor.g, _originalColor.b, 0);
        SetColor(_transparentColor);
    }

    public void Init() {
        if (LeanTween.isTweening(gameObject)) {
            LeanTween.cancel(gameObject);
        }

        LeanTween.value(gameObject, SetColor, _transparentColor, _originalColor, _fadeTime);
    }

    public void Hide() {
        LeanTween.value(gameObject, SetColor, _originalColor, _transparentColor, _fadeTime).setOnComplete(() => { gameObject.SetActive(false); });
    }

    void SetColor(Color c) {
        _raycastImage.color = c;
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
        Events.Instance.Raise(new RaycastBlockerTouchEvent());
    }
}
