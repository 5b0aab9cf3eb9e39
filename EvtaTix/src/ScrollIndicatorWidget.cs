/*
 * Builds a row of page indicators for a number of boards. Init picks one backing image by count,
 * spawns one indicator per board under the layout with a FinalIndicatorComponent as the last one,
 * marks every indicator and clears IsForward. Reset destroys the spawned indicators and nulls the
 * list, so Indicators is null until the next Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollIndicatorWidget : MonoBehaviour {
    [SerializeField] HorizontalLayoutGroup _layout;
    [SerializeField] Image _smallBacking;
    [SerializeField] Image _mediumBacking;
    [SerializeField] Image _largeBacking;

    int _totalBoardCount;
    List<ScrollIndicatorComponent> _indicators;
    bool _isForward;

    public List<ScrollIndicatorComponent> Indicators {
        get {
            return _indicators;
        }
    }

    public bool IsForward {
        get {
            return _isForward;
        }
        set {
            _isForward = value;
        }
    }

    public void Init(int totalBoardCount) {
        _totalBoardCount = totalBoardCount;
        EnableBacking();
        AddIndicators();
        SetIndicators();
        _isForward = false;
    }

    private void AddIndicators() {
        // A new list is started here without destroying indicators from an earlier Init; only
        // Reset removes those.
        _indicators = new List<ScrollIndicatorComponent>();
        // The last index adds the final component and breaks, so a count of 1 yields only the
        // final indicator and a count of 0 yields none.
        for (var i = 0; i < _totalBoardCount; i++) {
            if (i == _totalBoardCount - 1) {
                ScrollIndicatorComponent indicator = UIManager.Instance.AddComponent<FinalIndicatorComponent>(_layout.gameObject);
                indicator.Init();
                _indicators.Add(indicator);
                break;
            }
            ScrollIndicatorComponent comp = UIManager.Instance.AddComponent<ScrollIndicatorComponent>(_layout.gameObject);
            comp.Init();
            _indicators.Add(comp);
        }
    }

    private void SetIndicators() {
        foreach (ScrollIndicatorComponent indicator in _indicators) {
            indicator.SetIndicator(true);
        }
    }

    private void EnableBacking() {
        DisableBacking();
        // Counts 0 to 3 get the small backing, 4 and 5 the medium one, and 6 or more the large
        // one, with all three hidden first so exactly one shows.
        if (_totalBoardCount < 4) {
            _smallBacking.gameObject.SetActive(true);
        } else if (_totalBoardCount < 6) {
            _mediumBacking.gameObject.SetActive(true);
        } else {
            _largeBacking.gameObject.SetActive(true);
        }
    }

    private void DisableBacking() {
        _smallBacking.gameObject.SetActive(false);
        _mediumBacking.gameObject.SetActive(false);
        _largeBacking.gameObject.SetActive(false);
    }

    public void Reset() {
        if (_indicators == null) {
            return;
        }

        foreach (ScrollIndicatorComponent indicator in _indicators) {
            Destroy(indicator.gameObject);
        }
        _indicators = null;
    }
}
