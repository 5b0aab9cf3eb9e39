/*
 * Shows a "current/max" page label, shows the less and more indicators by page position, and
 * switches their Buttons' interactable state. The Buttons are only collected in Start, so calls
 * made earlier leave the buttons unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageIndicator : MonoBehaviour {
    [SerializeField] private Text _pageText;
    [SerializeField] private GameObject _lessIndicator;
    [SerializeField] private GameObject _moreIndicator;
    /// <summary>
    /// Holds whichever indicators have a Button; it stays empty until Start runs.
    /// </summary>
    private List<Button> _buttonList = new List<Button>();
    public void SetPageNumber(int currentPageNumber, int maxPageNumber, bool interactable = true) {
        _pageText.text = currentPageNumber + "/" + maxPageNumber;
        // For page 1 of 3, only the more indicator shows; for 3 of 3, only the less one shows.
        _lessIndicator.SetActive(currentPageNumber > 1);
        _moreIndicator.SetActive(currentPageNumber < maxPageNumber);
        SetInteractable(interactable);
    }
    private void Start() {
        AddButton(_lessIndicator.GetComponent<Button>());
        AddButton(_moreIndicator.GetComponent<Button>());
    }
    private void AddButton(Button button) {
        // Indicators without a Button are skipped, so SetInteractable only loops over real
        // buttons.
        if (button != null) {
            _buttonList.Add(button);
        }
    }
    public void SetInteractable(bool interactable) {
        foreach (var button in _buttonList) {
            button.interactable = interactable;
        }
    }
}
