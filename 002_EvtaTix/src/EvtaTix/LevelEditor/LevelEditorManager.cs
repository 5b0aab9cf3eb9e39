using UnityEngine;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// Holds the level editor's state. IsEditMode is true while the game runs inside the editor.
    /// </summary>
    public class LevelEditorManager : SingletonGameObject<LevelEditorManager>
    {
        public static bool IsEditMode { get; set; }
    }
}
