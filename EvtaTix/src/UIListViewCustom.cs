using UnityEngine;
using UIWidgets;
using EvtaTix.Utilities;

/// <summary>
/// A modification of ListViewCustom to allow the list to register <see cref="UIListViewCustomRegister"/> component is attached
/// in order to do list configuration after if it resizes. This is due to a bug in the UIList where the viewport is not set
/// layout dimensions are correct, so it cannot be used to reset the item count. This class will call all register callbacks during LateUpdate
/// one frame after it resize, since it cannot be done in the same frame it is resized.
/// </summary>
/// <typeparam name="TComponent">Item which inherits from ListViewItem.</typeparam>
/// <typeparam name="TItem">Type of the ListView items.</typeparam>
[RequireComponent(typeof(UIListViewCustomRegister))]
public class UIListViewCustom<TComponent, TItem> : ListViewCustom<TComponent, TItem> where TComponent : ListViewItem
{
    /// <summary>
    /// reference to custom register component
    /// </summary>
    private UIListViewCustomRegister _listRegister;
    /// <summary>
    /// tracks if the list has resize to trigger resize callbacks in LateUpdate
    /// </summary>
    private bool _resized;

    protected override void Awake()
    {
        // RequireComponent should keep this present, but LateUpdate still checks for null in case
        // the register is missing.
        _listRegister = gameObject.GetComponent<UIListViewCustomRegister>();
        base.Awake();
    }

    /// <summary>
    /// Overrides base add so we can get get notification the list resized in LateUpdate
    /// </summary>
    public override int Add(TItem item)
    {
        int index = base.Add(item);
        // This only sets a flag, so several adds in one frame cause a single callback run in
        // LateUpdate, after the layout has had a frame to settle.
        _resized = true;
        return index;
    }
    /// <summary>
    /// Overrides base SetNewItems so we can get get notification the list resized in LateUpdate
    /// </summary>
    protected override void SetNewItems(ObservableList<TItem> newItems)
    {
        base.SetNewItems(newItems);
        _resized = true;
    }
    /// <summary>
    /// handle calling resized callbacks
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (_resized)
        {
            // The flag is cleared before callbacks run, so a callback that adds items sets it
            // again and gets another run next LateUpdate.
            _resized = false;
            if (_listRegister != null)
            {
                _listRegister.RunResizeCallbacks();
            }
            else
            {
                DebugLog.LogError($"No {nameof(UIListViewCustomRegister)} found on {gameObject.name}");
            }
        }
    }
}
