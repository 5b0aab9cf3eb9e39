using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One objective tile of the board HUD: the objective's picture and how many are left, or a check
/// mark once none are.
/// </summary>
public class ObjectiveItemComponent : ComponentController
{
    [SerializeField] private Image _objectiveImage;
    [SerializeField] private Text _countText;
    [SerializeField] private GameObject _completeMark;

    public bool IsComplete { get; private set; }

    public void Init(Sprite sprite, string count)
    {
        _objectiveImage.sprite = sprite;
        IsComplete = false;
        SetCount(count);
        Init();
    }

    public void SetCount(string count)
    {
        _countText.text = count;
        _countText.gameObject.SetActive(!IsComplete);
        _completeMark.SetActive(IsComplete);
    }

    public void SetComplete()
    {
        IsComplete = true;
        SetCount("0");
    }
}
