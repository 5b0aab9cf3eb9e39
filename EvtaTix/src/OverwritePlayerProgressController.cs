/*
 * Asks the player whether to overwrite their progress and reports the answer through a bool
 * callback. The callback gets true on Confirm and false on OnCancel. OnDestroy passes false if the
 * popup is destroyed before either.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;
using UnityEngine.UI;

public class OverwritePlayerProgressController : PopupController {
    [SerializeField] private Text _bodyText;

    private Action<bool> _callback;
    /// <summary>
    /// Set by Confirm and OnCancel so that OnDestroy does not report a second answer.
    /// </summary>
    bool _isConfirmedOrCanceled;

    public void Init(int highestLevelId, Dictionary<string, int> inventory, Action<bool> callback)
    {
        // Runs the base popup setup first; the body text and the callback are set after it.
        Init();

        RegionData regionData;
        LevelMarkerData markerData;
        GameManager.Instance.RegionDataManager.GetRegionAndMarkerDataForLevelId(highestLevelId, out regionData, out markerData);

        int hardCurrencyAmount = 0;
        inventory.TryGetValue(Constants.HardCurrencyItemID, out hardCurrencyAmount);
        _bodyText.text = ScriptLocalization.Get("UI_Facebook_Progress_Overwrite");
        _callback = callback;
        _isConfirmedOrCanceled = false;
    }

    /// <summary>
    /// Builds a line with the highest completed level (localized region name and marker display
    /// number), or a no-levels line, followed by a line with the gold amount.
    /// </summary>
    private string GetProgressSummary(RegionData regionData, LevelMarkerData markerData, int hardCurrencyAmount)
    {
        string text = String.Empty;

        if (regionData != null && markerData != null) {
            text += "Highest completed level: " + ScriptLocalization.Get(regionData.Name) + " - " + markerData.DisplayNumber + "\n";

        } else {
            text += "No completed levels\n";

        }

        text += "Gold amount: " + hardCurrencyAmount + "\n";

        return text;
    }

    public void Confirm()
    {
        _isConfirmedOrCanceled = true;
        if (_callback != null) {
            _callback(true);
        }

        ClosePopup();
    }

    public override void OnCancel()
    {
        _isConfirmedOrCanceled = true;

        if (_callback != null) {
            _callback(false);
        }

        ClosePopup();
    }

    public override void OnDestroy()
    {
        if (!_isConfirmedOrCanceled && _callback != null) {
            _callback(false);
        }

        base.OnDestroy();
    }
}
