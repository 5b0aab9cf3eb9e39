using UnityEngine;

/// <summary>
/// One light of the HUD's board indicator of a multiple-board level.
/// </summary>
public class ScrollIndicatorComponent : MonoBehaviour
{
    [SerializeField] protected GameObject _onObject;
    [SerializeField] protected GameObject _offObject;

    public bool IsOn { get; private set; }

    public virtual void Init()
    {
        SetIndicator(false);
    }

    public void SetIndicator(bool on)
    {
        IsOn = on;
        _onObject.SetActive(on);
        _offObject.SetActive(!on);
    }
}
