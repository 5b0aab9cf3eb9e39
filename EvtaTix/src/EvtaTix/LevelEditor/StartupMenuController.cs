/*
 * Startup screen of the level editor, which either imports levels from a file picked in the
 * browser or generates a random set from typed region and level numbers. After either, it hides
 * itself and shows the main editor. Both entry points do nothing while the browser is already
 * open. Any parse failure is logged and leaves this screen up.
 */
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.Match.Core;

namespace EvtaTix.LevelEditor
{
    public class StartupMenuController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _mainEditor;
        [SerializeField]
        private InputField _regionID;
        [SerializeField]
        private InputField _levelID;

        private LevelManager _lvlManager;
        private FileBrowserController _fileBrowser;

        // Use this for initialization
        void Awake()
        {
            _lvlManager = SingletonGameObject<LevelManager>.Instance;
            _fileBrowser = SingletonGameObject<FileBrowserController>.Instance;
        }

        public void ImportLevel()
        {
            if (_fileBrowser.IsBrowserOpen)
            {
                return;
            }

            _fileBrowser.OpenSelectionBrowser(ReadLevel);
        }

        public void NewLevel()
        {
            if (_fileBrowser.IsBrowserOpen)
            {
                return;
            }

            int regionID = 1, levelID = 1;
            try
            {
                // int.Parse throws on empty text, non-digits or values outside the int range. The
                // catch then logs and returns without creating a level.
                regionID = int.Parse(_regionID.text);
                levelID = int.Parse(_levelID.text);
            } 
            catch
            {
                Debug.LogError("Cannot parse region and level ID, please only input digits");

                return;
            }
            // Region and level combine into one id: region 3 and level 7 give 307.
            int levelId = regionID * 100 + levelID;

            _lvlManager.AllLevelInfos = LevelProfile.GenerateRandomLevel(levelId);
            ShowMainEditor();
        }

        //actual reading process
        private void ReadLevel(string levelString)
        {
            try
            {
                _lvlManager.ParseLevelFromInput(levelString);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception when parsing level files: " + e.Message);

                return;
            }

            ShowMainEditor();
        }

        private void ShowMainEditor()
        {
            // The current level and board index are set before the main editor is activated,
            // because activating it runs OnEnable handlers that read them, such as the spawn queue
            // view's.
            _lvlManager.CurrentLevelInfo = _lvlManager.AllLevelInfos.GetLevelByDifficulty(1);
            SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx = 0;
            gameObject.SetActive(false);
            _mainEditor.SetActive(true);
        }
    }
}
