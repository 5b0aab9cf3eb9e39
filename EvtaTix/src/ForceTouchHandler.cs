/*
 * Base class for long-press hints. It opens one localized popup under a shared hint parent on the
 * game canvas and closes it when the touch ends. ForceTouchStarted and ForceTouchEnded check
 * _isStarted, so a start takes effect only once and an end only after a start. Subclasses override
 * the Handle hooks to add gates or events, and override SetHintPosition to place the hint.
 */
using EvtaTix.Match.Core;
using UnityEngine;

public class ForceTouchHandler : MonoBehaviour {

    protected bool _isStarted = false;

    [SerializeField]
    protected string _hintTextKey;

    protected float _canvasWidth;
    protected float _canvasHeight;

    private readonly string _forceTouchHintParentObjName = "3DTouchHintParent";

    protected readonly float _hintPopupWidth = 4.5f;
    protected readonly float _hintPopupHeight = 2.5f;

    protected GameObject _hintObj;

    public void ForceTouchStarted() {
        if (_isStarted) {
            //Prevent popup from being spawned more than once
            return;
        }
        HandleForceTouchStart();
    }

    public void ForceTouchEnded() {
        if(!_isStarted) {
            //Prevent popup from being closed on incorrect object
            return;
        }
        HandleForceTouchEnd();
    }

    protected virtual void HandleForceTouchStart() {
        _isStarted = true;
        // All handlers share the hint parent by name; if it is missing, it is created once under
        // the canvas with a RectTransform and unit scale.
        _hintObj = GameObject.Find(_forceTouchHintParentObjName);
        if(_hintObj == null)
        {
            _hintObj = new GameObject(_forceTouchHintParentObjName, new System.Type[] { typeof(RectTransform) });
            _hintObj.transform.SetParent(SingletonGameObject<GameCanvas>.Instance.transform);
            _hintObj.transform.localScale = new Vector3(1, 1, 1);
        }

        RectTransform canvasRect = SingletonGameObject<GameCanvas>.Instance.GetComponent<RectTransform>();
        // The canvas size is divided by 100. These values must be set before SetHintPosition runs,
        // because it compares positions against half of them.
        _canvasWidth = canvasRect.rect.width / 100f;
        _canvasHeight = canvasRect.rect.height / 100f;

        SetHintPosition();
        ForceTouchPopupController popup = SingletonGameObject<UIManager>.Instance.OpenPopup<ForceTouchPopupController>(_hintObj, false);
        popup.Init(I2.Loc.ScriptLocalization.Get(_hintTextKey));
    }

    protected virtual void HandleForceTouchEnd()
    {
        _isStarted = false;
        SingletonGameObject<UIManager>.Instance.ClosePopupsOfType<ForceTouchPopupController>();
    }

    protected virtual void SetHintPosition() { }
}
