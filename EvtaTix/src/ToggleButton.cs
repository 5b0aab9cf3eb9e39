/*
 * A button backed by a Toggle that darkens its background while on and exposes the toggle's state
 * and its label text as the option it stands for.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that works like a toggle
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Toggle))]
public class ToggleButton : MonoBehaviour
{
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private Image _bkImg;
    [SerializeField]
    private Text _btnText;
    [SerializeField]
    private Image _btnImg;

    private Color _originalColor;
    private Color _pressedColor;

    public bool IsOn { get { return _toggle.isOn; } }
    public string Option { get { return _btnText.text; } }

    private void Awake()
    {
        // Takes the image's color at creation as the unpressed color, until SetInitialColor sets
        // another.
        SetInitialColor(_bkImg.color);
    }

    public void OnToggle()
    {
        SetColor();
    }

    public void SetText(string text)
    {
        _btnText.text = text;
    }

    public void SetImage(Sprite img)
    {
        // Showing the sprite hides the text object but keeps its text, so Option still returns the
        // label.
        _btnImg.gameObject.SetActive(true);
        _btnText.gameObject.SetActive(false);

        _btnImg.sprite = img;
    }

    public void SetInitialColor(Color color)
    {
        _originalColor = color;
        // RGB is scaled by 0.7 and alpha is kept: (1, 0.5, 0, 1) becomes (0.7, 0.35, 0, 1).
        _pressedColor = _originalColor * new Color(0.7f, 0.7f, 0.7f, 1);
        SetColor();
    }

    public void SetGroup(ToggleGroup group)
    {
        _toggle.group = group;
    }

    public void SetToggle(bool isOn)
    {
        _toggle.isOn = isOn;
        // Recolors directly rather than relying on any listener on the toggle.
        OnToggle();
    }

    private void SetColor()
    {
        if (_toggle.isOn)
        {
            _bkImg.color = _pressedColor;
        }
        else if (!_toggle.isOn)
        {
            _bkImg.color = _originalColor;
        }
    }
}
