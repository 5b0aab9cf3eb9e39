/*
 * Level-editor panel that edits the allowed booster list of the level profile held by
 * LevelManager. Boosters are added from a dropdown, up to five, and removed through each table
 * row's callback. After each change the table is rebuilt from the list. Booster names go to rows
 * as enum strings and come back through Enum.Parse.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class LevelBoosterSetting : MonoBehaviour
    {
        [SerializeField]
        private Dropdown _boosterDropdown;

        [SerializeField]
        private GameObject _tableEntryPrefab;

        [SerializeField]
        private Transform _table;

        /// <summary>
        /// Taken again each time the panel is enabled, so edits change the shared profile directly.
        /// </summary>
        private LevelProfile _currentLevel;

        private void OnEnable()
        {
            _currentLevel = SingletonGameObject<LevelManager>.Instance.AllLevelInfos;
            DrawAllBoosters();
        }

        public void AddBoosters()
        {
            // Caps the list at five boosters, so a sixth add does nothing.
            if (_currentLevel.AllowedBoosters.Count >= 5)
            {
                return;
            }

            // The option's text must be an exact BoosterType name, or Enum.Parse throws.
            string selectedBooster = _boosterDropdown.options[_boosterDropdown.value].text;
            BoosterType newBooster = (BoosterType)Enum.Parse(typeof(BoosterType), selectedBooster);
            // Duplicates are ignored, but the table is still redrawn.
            if (!_currentLevel.AllowedBoosters.Contains(newBooster))
            {
                _currentLevel.AllowedBoosters.Add(newBooster);
            }
            
            DrawAllBoosters();
        }

        /// <summary>
        /// Called by a table row with the string it was given in DrawAllBoosters, which is the
        /// booster's enum name.
        /// </summary>
        private void DeleteBoosters(string name)
        {
            BoosterType targetBooster = (BoosterType)Enum.Parse(typeof(BoosterType), name);
            if (!_currentLevel.AllowedBoosters.Contains(targetBooster))
            {
                return;
            }
            
            _currentLevel.AllowedBoosters.Remove(targetBooster);
            DrawAllBoosters();
        }

        private void DrawAllBoosters()
        {
            // Unity's Destroy takes effect at the end of the frame, so the old rows disappear
            // after the new ones are added below.
            foreach (Transform t in _table)
            {
                Destroy(t.gameObject);
            }

            foreach (BoosterType boosterType in _currentLevel.AllowedBoosters)
            {
                GameObject g = Instantiate(_tableEntryPrefab);
                g.GetComponent<TableEntry>().Init(boosterType.ToString(), DeleteBoosters);
                g.transform.SetParent(_table);
            }
        }
    }
}
