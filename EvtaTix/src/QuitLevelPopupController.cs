using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The board's pause menu: resume the level, or leave it for the map.
/// </summary>
public class QuitLevelPopupController : PopupController
{
    [SerializeField] private Button _resumeButton;
    [SerializeField] private Button _quitButton;

    public override void Init()
    {
        RegisterInteractableElements(_resumeButton, _quitButton);
        base.Init();
    }

    public void OnResume()
    {
        OnCancel();
    }

    /// <summary>
    /// Gives the level up and goes back to the map.
    /// </summary>
    public void OnQuit()
    {
        SetInteractablesEnabled(false);
        OnGoToMapScene();
    }

    /// <summary>
    /// However it closes, the popup releases the raycast block that the HUD's pause button (the
    /// popup's parent) took for its parent when it opened it.
    /// </summary>
    protected override void ClosePopup(System.Action callback = null)
    {
        SingletonGameObject<UIManager>.Instance.ReleaseRaycastBlocking(transform.parent.parent.gameObject);
        base.ClosePopup(callback);
    }
}
