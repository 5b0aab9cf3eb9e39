/*
 * Base class for popups: it plays the enter and exit animations, records open time and duration in
 * the metrics map, tracks screen orientation and handles the back key. Awake caches the Animator
 * and subscribes to orientation events, and OnDestroy removes that listener. Closing runs the exit
 * animation and waits for the Animator to return to the Init state. It then runs the caller's
 * callback and hands the popup to UIManager.
 */
using System;
using System.Collections;
using I2.Loc;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public abstract class PopupController : InteractableUIElement {

    protected Animator _animator;
    private Action _closeCallback;

    /// <summary>
    /// Set on the first ClosePopup so that later calls are ignored while the exit animation plays.
    /// </summary>
    private bool _closing;
    protected ScreenOrientation _currentOrientation;

    public override void Init()
    {
        TransitionIn();
        base.Init();

        // Read back in ClosePopup to store popup_open_duration.
        MetricsMap["popup_open_time"] = Time.time;
        MetricsMap["popup_open_date"] = DateTime.UtcNow.ToFileTimeUtc();
    }

    public virtual void OnCancel()
    {
        ClosePopup();
    }

    public void Awake()
    {
        _animator = GetComponent<Animator>();
        _closing = false;
        _currentOrientation = GameCanvas.Instance.CurrentOrientation;

        Events.Instance.AddListener<UIOrientationChangedEvent>(OnUIOrientationEvent);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnUIOrientationEvent);
    }

    private void OnUIOrientationEvent(UIOrientationChangedEvent evt)
    {
        _currentOrientation = evt.NewOrientation;
        OnOrientationChanged();
    }

    protected virtual void OnOrientationChanged()
    {
    }

    protected virtual void TransitionIn(PopupAnimationState state = PopupAnimationState.EnterPortrait)
    {
        if (_animator == null) {
            //No animator attached to prefab. Skip animation
            return;
        }

        _animator.SetTrigger(state.ToString());
        AudioManager.Instance.PlaySound(AudioIdentifier.POPUP_OPEN);
        Events.Instance.Raise(new PopupEvent(this, PopupEvent.EventType.TransitionIn));
    }

    protected virtual void TransitionOut(PopupAnimationState state = PopupAnimationState.ExitPortrait)
    {
        if (_animator == null) {
            //No animator attached to prefab. Skip animation
            return;
        }

        _animator.SetTrigger(state.ToString());
        AudioManager.Instance.PlaySound(AudioIdentifier.POPUP_CLOSE);
        Events.Instance.Raise(new PopupEvent(this, PopupEvent.EventType.TransitionOut));
    }

    public void OnGoToMapScene()
    {
        ClosePopup(GoToMapScene);
    }

    private void GoToMapScene()
    {
        if (BoardManager.Instance) {
            BoardManager.Instance.QuitBoard();
        } else {
            GameSceneManager.Instance.LoadCurrentMapScene();
        }
    }

    protected virtual void ClosePopup(System.Action callback = null)
    {
        // A second close request while one is running is dropped, along with its callback.
        if (_closing) {
            return;
        }

        if (!LevelEditorManager.IsEditMode) {
            if (!HasInitialized) {
                DebugLog.LogWarning("Init() not called for an InteractableUIElement: " + gameObject.name);
            } else if (MetricsMap.ContainsKey("popup_open_time")) {
                float startTime = (float)(MetricsMap["popup_open_time"]);
                MetricsMap["popup_open_duration"] = Time.time - startTime;
            }
        }

        _closing = true;
        _closeCallback = callback;
        TransitionOut();
        StartCoroutine(Close());
    }

    private IEnumerator Close()
    {
        // Without an Animator there is no exit animation to wait for, so the callback and the
        // removal happen at once.
        if (_animator != null) {
            yield return StartCoroutine(WaitUntilState(PopupAnimationState.Init));
        }

        // The callback runs before UIManager removes the popup.
        if (_closeCallback != null) {
            _closeCallback();
        }
        _closeCallback = null;
        _animator = null;

        UIManager.Instance.ClosePopup(this);
    }

    protected virtual IEnumerator WaitUntilState(PopupAnimationState state)
    {
        string stateName = state.ToString();
        // Checks layer 0 once per frame until the named state is the current one.
        while (!_animator.GetCurrentAnimatorStateInfo(0).IsName(stateName)) {
            yield return null;
        }
    }

    protected virtual void HandleBackSoftButton()
    {
        OnCancel();
    }

    public virtual void Update()
    {
        // Close popup when back button gets pressed
        if (Input.GetKeyUp(KeyCode.Escape) && UIManager.Instance.IsPopupOnTop(this)) {
            HandleBackSoftButton();
        }
    }
}
