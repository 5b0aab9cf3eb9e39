using System;
using System.Collections;
using EvtaTix.Match.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slides in before a level starts to name its game mode (and warn of its own gravity), then slides
/// away by itself and lets the board start.
/// </summary>
public class PrelevelSliderPopupController : PopupController
{
    private const string GAME_MODE_PREFIX = "GAME_MODE_";
    private const string SPECIFIC_GRAVITY_TERM = "GAME_MODE_SPECIFIC_GRAVITY";

    [SerializeField] private Text _gameModeText;
    [SerializeField] private Text _gravityText;
    [SerializeField] private float _displayDuration = 2f;

    public GameMode Mode { get; private set; }

    public void Init(GameMode mode, bool specificGravity, Action onComplete)
    {
        Mode = mode;
        _gameModeText.text = ScriptLocalization.Get(GAME_MODE_PREFIX + mode.ToString().ToUpper());
        _gravityText.gameObject.SetActive(specificGravity);
        if (specificGravity)
        {
            _gravityText.text = ScriptLocalization.Get(SPECIFIC_GRAVITY_TERM);
        }
        base.Init();
        StartCoroutine(CloseAfterDisplay(onComplete));
    }

    /// <summary>
    /// The slider cannot be dismissed early; the board waits for it.
    /// </summary>
    protected override void HandleBackSoftButton()
    {
    }

    private IEnumerator CloseAfterDisplay(Action onComplete)
    {
        yield return new WaitForSeconds(_displayDuration);
        ClosePopup(onComplete);
    }
}
