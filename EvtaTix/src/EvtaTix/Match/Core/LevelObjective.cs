/*
 * Keeps a level's goals as counts keyed by string, plus two collectible counts. Sets can be
 * copied, reset, or summed key by key across several levels. The ShouldSerialize methods follow
 * the pattern serializers such as Json.NET and XmlSerializer recognise, leaving zero counts and
 * empty goals out of the output.
 */
namespace EvtaTix.Match.Core {
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [System.Serializable]
    public class LevelObjective {

        private Dictionary<string, int> _objectives = new Dictionary<string, int>();

        private int _collectibleMaxAllowedOnBoard;
        private int _collectibleInitialCount;

        public LevelObjective() {
            this.Objectives = new Dictionary<string, int>();
        }

        /// <summary>
        /// With a null source the object keeps the empty dictionary from the field initializer and
        /// zero counts.
        /// </summary>
        public LevelObjective(LevelObjective levelobjs) {
            if (levelobjs == null)
                return;
            // The dictionary is copied, so changing goals here leaves the source untouched.
            this.Objectives = new Dictionary<string, int>(levelobjs.Objectives);
            this.CollectibleInitalCount = levelobjs.CollectibleInitalCount;
            this.CollectibleMaxAllowedOnBoard = levelobjs.CollectibleMaxAllowedOnBoard;
        }

        public Dictionary<string, int> Objectives {
            get {
                return this._objectives;
            }
            set {
                this._objectives = value;
            }
        }

        public int CollectibleMaxAllowedOnBoard {
            get {
                return this._collectibleMaxAllowedOnBoard;
            }
            set {
                this._collectibleMaxAllowedOnBoard = value;
            }
        }

        public int CollectibleInitalCount {
            get {
                return this._collectibleInitialCount;
            }
            set {
                this._collectibleInitialCount = value;
            }
        }

        /// <summary>
        /// Clears the current dictionary in place, so any other holder of the same instance sees it
        /// emptied too.
        /// </summary>
        public void Reset() {
            Objectives.Clear();
            this.CollectibleInitalCount = 0;
            this.CollectibleMaxAllowedOnBoard = 0;
        }

        /// <summary>
        /// Example: {"a":2} and {"a":3,"b":1} give {"a":5,"b":1}. An empty list gives an empty
        /// dictionary, and a null entry in the list throws.
        /// </summary>
        public static Dictionary<string, int> MergeObjectives(List<LevelObjective> objectives) {
            return objectives.SelectMany(d => d.Objectives) // get all key-value pairs from all objective sets
                .GroupBy(kvp => kvp.Key) // group the pairs by key
                .Select(key => new KeyValuePair<string, int>(key.Key, key.Sum(kvp => kvp.Value))) // sum the values, create a new key-value pair after summing
                .ToDictionary(x => x.Key, x => x.Value); // convert back to a dictionary
        }

        public bool ShouldSerializeCollectibleMaxAllowedOnBoard() {
            return (this.CollectibleMaxAllowedOnBoard != 0);
        }

        public bool ShouldSerializeCollectibleInitalCount() {
            return (this.CollectibleInitalCount != 0);
        }

        public bool ShouldSerializeObjectives() {
            return (this.Objectives.Count > 0);
        }
    }
}
