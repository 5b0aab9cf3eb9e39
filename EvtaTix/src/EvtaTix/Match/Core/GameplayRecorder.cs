using System;
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Records the swaps of a level play with the board session seed, in memory; a stopped
    /// recording is kept with its result until the next one starts.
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
        bool _isRecording;

        public void Init()
        {
            _recording = null;
            _isRecording = false;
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
            _isRecording = true;
        }

        public bool IsRecording()
        {
            return _isRecording;
        }

        /// <summary>
        /// One swap, as the row and column of each piece before it.
        /// </summary>
        public void RecordSwap(int row1, int column1, int row2, int column2)
        {
            if (_isRecording)
            {
                _recording.Swaps.Add(new[] { row1, column1, row2, column2 });
            }
        }

        public void StopRecording(bool levelSucceeded)
        {
            if (_isRecording)
            {
                _recording.LevelSucceeded = levelSucceeded;
                _isRecording = false;
            }
        }

        /// <summary>
        /// Drops the recording, stopped or not.
        /// </summary>
        public void OnDestory()
        {
            Init();
        }
    }
}
