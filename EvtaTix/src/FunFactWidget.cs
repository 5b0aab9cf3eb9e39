using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fun fact shown beside a landmark's photo, laid out for portrait.
/// </summary>
public class FunFactWidget : WidgetController
{
    [SerializeField]
    private Text _funFactText;

    public void Init(string funFact)
    {
        _funFactText.text = funFact;
        Init();
    }
}
