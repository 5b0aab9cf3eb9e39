using System.Collections.Generic;
using EvtaTix.LevelEditor;
using EvtaTix.Utilities;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Finds the level profiles: a level is the JSON file Resources/Levels/&lt;levelId&gt;; a level
    /// without a file, or one that cannot be read, is an error and gives no profile. The last level
    /// asked for is AllLevelInfos, and the difficulty being played CurrentLevelInfo; in the level
    /// editor AllLevelInfos is the level being edited.
    /// </summary>
    public class LevelManager : SingletonGameObject<LevelManager>
    {
        const string LevelResourcePath = "Levels/";

        readonly Dictionary<int, LevelProfile> _loadedLevels = new Dictionary<int, LevelProfile>();

        public LevelProfile AllLevelInfos { get; set; }

        public SingleLevelProfile CurrentLevelInfo { get; set; }

        public SingleLevelProfile GetLevelProfile(int levelId, int difficulty = 1)
        {
            // In the level editor the level played is the one being edited, and a look-up (the end
            // popups' pictures) must not replace it with a level file.
            if (LevelEditorManager.IsEditMode && AllLevelInfos != null)
            {
                return AllLevelInfos.GetLevelByDifficulty(difficulty);
            }

            LevelProfile level;
            if (!_loadedLevels.TryGetValue(levelId, out level))
            {
                level = LoadLevel(levelId);
                _loadedLevels[levelId] = level;
            }

            AllLevelInfos = level;
            CurrentLevelInfo = level != null ? level.GetLevelByDifficulty(difficulty) : null;
            return CurrentLevelInfo;
        }

        /// <summary>
        /// Makes the text of a level file the level being edited. Text that holds no level throws.
        /// </summary>
        public void ParseLevelFromInput(string levelText)
        {
            LevelProfile level = JsonConvert.DeserializeObject<LevelProfile>(levelText);
            if (level == null || level.Levels.Count == 0)
            {
                throw new JsonSerializationException("The text holds no level");
            }
            AllLevelInfos = level;
        }

        /// <summary>
        /// Plays the same level at another difficulty from the next board setup.
        /// </summary>
        public void SwitchDifficultyTo(int difficulty)
        {
            if (AllLevelInfos == null)
            {
                DebugLog.LogError("No level loaded to switch difficulty on");
                return;
            }

            CurrentLevelInfo = AllLevelInfos.GetLevelByDifficulty(difficulty);
            if (!LevelEditorManager.IsEditMode && PlayerPersistenceManager.Instance.LastPlayedLevel != null)
            {
                PlayerPersistenceManager.Instance.LastPlayedLevel.Difficulty = difficulty;
            }
        }

        LevelProfile LoadLevel(int levelId)
        {
            TextAsset levelFile = Resources.Load<TextAsset>(LevelResourcePath + levelId);
            if (levelFile == null)
            {
                DebugLog.LogError("No level file for level " + levelId);
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<LevelProfile>(levelFile.text);
            }
            catch (JsonException e)
            {
                DebugLog.LogError("Could not read level " + levelId + ": " + e.Message);
                return null;
            }
        }
    }
}
