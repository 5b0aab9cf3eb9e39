/*
 * Edits the level profile's board-variation bitmask. The dropdown's chosen BoardVariations name is
 * OR-ed into the mask. Each set flag is drawn as a table entry whose delete callback clears that
 * flag. The table is rebuilt from the mask on enable and after every change.
 */
using System;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class BoardVariationSetting : MonoBehaviour
    {
        [SerializeField]
        private Dropdown _boardVariationDropdown;

        [SerializeField]
        private GameObject _tableEntryPrefab;

        [SerializeField]
        private Transform _table;

        private LevelProfile _levelProfile;

        private void OnEnable()
        {
            _levelProfile = SingletonGameObject<LevelManager>.Instance.AllLevelInfos;
            DrawAllVariations();
        }

        public void AddVariations()
        {
            var strVar = _boardVariationDropdown.options[_boardVariationDropdown.value].text;
            // Option text must exactly match a BoardVariations member name, or Enum.Parse throws;
            // the value is used as a bit, so a member worth 4 sets bit 2.
            var uintVar = (uint)Enum.Parse(typeof(BoardVariations), strVar);

            // OR makes adding a variation that is already present a no-op.
            _levelProfile.BoardVariationBitmask |= uintVar;
            DrawAllVariations();
        }

        private void DeleteVariations(string name)
        {
            var uintVar = (uint)Enum.Parse(typeof(BoardVariations), name);
            if ((_levelProfile.BoardVariationBitmask & uintVar) != 0u)
            {
                // XOR runs only when the bit is set, so here it always clears and never sets.
                _levelProfile.BoardVariationBitmask ^= uintVar;
                DrawAllVariations();
            }
        }

        private void DrawAllVariations()
        {
            foreach (Transform child in _table)
            {
                Destroy(child.gameObject);
            }

            var enums = Enum.GetValues(typeof(BoardVariations));
            foreach (var e in enums)
            {
                // A member is listed when any of its bits is in the mask; a member equal to 0 is
                // never listed.
                if ((_levelProfile.BoardVariationBitmask & (uint)e) != 0u)
                {
                    var goEntry = Instantiate(_tableEntryPrefab);
                    goEntry.GetComponent<TableEntry>().Init(e.ToString(), DeleteVariations);
                    goEntry.transform.SetParent(_table);
                }
            }
        }
    }
}
