/*
 * Builds a toolbar of toggle buttons from option strings, all sharing one ToggleGroup. Each frame
 * it polls the toggles and raises a ToolbarOptionChangedEvent whenever the selected option's text
 * changes, including changes to or from null. DestroyAllOptions removes the buttons and hides the
 * optional input fields, and EnableInputs shows those fields again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace EvtaTix.LevelEditor
{
    [System.Serializable]
    public class OptionSprite
    {
        public string Option;
        public Sprite Sprite;
    }

    public class ToolbarController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _toggleBtn;
        [SerializeField]
        private ToggleGroup _group;
        [SerializeField]
        private GameObject _inputFields;

        private List<ToggleButton> _alltoggles;

        public string SelectedOption { get; private set; }

        /// <summary>
        /// Options before startIndex are skipped, but colors and sprites are still indexed by each
        /// option's position in options, so both arrays must cover the whole list.
        /// </summary>
        public void Init(string[] options, int startIndex = 0, Color[] colors = null, Sprite[] sprites = null)
        {
            int i = 0;
            _alltoggles = new List<ToggleButton>();

            foreach (var option in options)
            {
                // i is incremented before the body runs, so i - 1 is the current option's index:
                // with options a, b, c and startIndex 1, b gets colors[1] and c gets colors[2].
                if (i++ < startIndex)
                {
                    continue;
                }

                ToggleButton newbtn = Instantiate(_toggleBtn).GetComponent<ToggleButton>();
                newbtn.SetGroup(_group);
                newbtn.SetText(option);
                if (colors != null)
                {
                    newbtn.SetInitialColor(colors[i - 1]);
                }
                if (sprites != null)
                {
                    newbtn.SetImage(sprites[i - 1]);
                }
                newbtn.transform.SetParent(transform);
                _alltoggles.Add(newbtn);
            }
        }

        private string GetSelectedOptions()
        {
            if(_alltoggles == null)
            {
                return null;
            }

            //Note: we do not specified which option to return when there are multiple ones selected.
            foreach(var toggle in _alltoggles)
            {
                if(toggle.IsOn)
                {
                    // Option is the button's text, which is still set even when SetImage has
                    // hidden it behind a sprite.
                    return toggle.Option;
                }
            }

            return null;
        }

        public void DestroyAllOptions()
        {
            if (_alltoggles != null)
            {
                foreach (var child in _alltoggles)
                {
                    Destroy(child.gameObject);
                }

                // With the list null, GetSelectedOptions returns null, so the next Update raises a
                // change to null if an option had been selected.
                _alltoggles = null;
            }

            if(_inputFields != null)
            {
                _inputFields.SetActive(false);
            }
        }

        private void Update()
        {
            string option = GetSelectedOptions();
            // Strings compare by value here, so the event fires only on a real change, and passing
            // this lets listeners tell which toolbar raised it.
            if (option != SelectedOption)
            {
                SelectedOption = option;
                Events.Instance.Raise(new ToolbarOptionChangedEvent() { SelectedOption = SelectedOption, OriginatedWidget = this });
            }
        }

        public void EnableInputs()
        {
            if(_inputFields != null)
            {
                _inputFields.SetActive(true);
            }
        }
    }
}
