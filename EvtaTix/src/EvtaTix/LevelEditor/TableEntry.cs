/*
 * A list row that shows a label and, when clicked, passes its stored key to the callback given at
 * Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace EvtaTix.LevelEditor
{
    public class TableEntry : MonoBehaviour
    {
        [SerializeField]
        private Text _label;

        private System.Action<string> _clickCallback;
        private string _key;

        public void Init(KeyValuePair<string, int> entry, System.Action<string> onDelete)
        {
            _key = entry.Key;
            // For the pair ("wood", 3) the label reads "wood:3", but only "wood" is passed to the
            // callback.
            _label.text = string.Format("{0}:{1}", _key, entry.Value);
            _clickCallback = onDelete;
        }

        public void Init(string content, System.Action<string> onDelete)
        {
            _key = content;
            _clickCallback = onDelete;
            _label.text = content;
        }

        public void OnClick()
        {
            _clickCallback(_key);
        }
    }
}
