using System;
using System.Collections.Generic;
using System.IO;
using EvtaTix.Utilities;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Records the swaps of a level play with the board session seed, so the play can be replayed;
    /// a stopped recording is saved as JSON under persistentDataPath/Recordings.
    /// </summary>
    public class GameplayRecorder
    {
        class Recording
        {
            public string Version;
            public string LevelId;
            public string Difficulty;
            public string UserId;
            public string Seed;
            public string StartTime;
            public bool LevelSucceeded;
            public List<int[]> Swaps = new List<int[]>();
        }

        Recording _recording;

        public void Init()
        {
            _recording = null;
        }

        public void StartRecording(string version, string levelId, string difficulty, string userId, string seed)
        {
            _recording = new Recording
            {
                Version = version,
                LevelId = levelId,
                Difficulty = difficulty,
                UserId = userId,
                Seed = seed,
                StartTime = DateTime.UtcNow.ToString("o")
            };
        }

        public bool IsRecording()
        {
            return _recording != null;
        }

        /// <summary>
        /// One swap, as the row and column of each piece before it.
        /// </summary>
        public void RecordSwap(int row1, int column1, int row2, int column2)
        {
            if (_recording != null)
            {
                _recording.Swaps.Add(new[] { row1, column1, row2, column2 });
            }
        }

        public void StopRecording(bool levelSucceeded)
        {
            if (_recording == null)
            {
                return;
            }

            _recording.LevelSucceeded = levelSucceeded;
            try
            {
                string folder = Path.Combine(Application.persistentDataPath, "Recordings");
                Directory.CreateDirectory(folder);
                string file = string.Format("{0}_{1}_{2:yyyyMMddHHmmssfff}.json", _recording.LevelId, _recording.Difficulty, DateTime.UtcNow);
                File.WriteAllText(Path.Combine(folder, file), JsonConvert.SerializeObject(_recording, Formatting.Indented));
            }
            catch (Exception e)
            {
                DebugLog.LogWarning("Could not save the gameplay recording: " + e.Message);
            }
            _recording = null;
        }

        /// <summary>
        /// Drops a recording that was not stopped.
        /// </summary>
        public void OnDestory()
        {
            _recording = null;
        }
    }
}
