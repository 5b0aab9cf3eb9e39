// Stand-in for UIWidgets (asset-store package "New UI Widgets"): Progressbar, an integer value from 0 to Max shown
// as a fill (Bar.fillAmount) and as a percent text when those are set.
using UnityEngine;
using UnityEngine.UI;

namespace UIWidgets
{
    public class Progressbar : MonoBehaviour
    {
        public int Max = 100;
        public Image Bar;
        public Text TextComponent;
        [SerializeField] int _value;

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value < 0 ? 0 : (value > Max ? Max : value);
                Show();
            }
        }

        void Start() { Show(); }

        void Show()
        {
            float ratio = Max > 0 ? (float)_value / Max : 0f;
            if (Bar != null) Bar.fillAmount = ratio;
            if (TextComponent != null) TextComponent.text = Mathf.RoundToInt(ratio * 100f) + "%";
        }
    }
}
