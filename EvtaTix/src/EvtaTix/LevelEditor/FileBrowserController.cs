using System;
using System.IO;
using UnityEngine;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// Picks a level file for the editor: the browser lists the .json files of the Levels folder
    /// in the data folder, and the text of the one picked goes to the caller.
    /// </summary>
    public class FileBrowserController : SingletonGameObject<FileBrowserController>
    {
        private const string LevelFolder = "Levels";

        [SerializeField] private GameObject _browser;
        [SerializeField] private Transform _fileList;
        [SerializeField] private GameObject _fileEntryPrefab;

        private Action<string> _onFileRead;

        public bool IsBrowserOpen
        {
            get { return _browser.activeSelf; }
        }

        private static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, LevelFolder); }
        }

        public void OpenSelectionBrowser(Action<string> onFileRead)
        {
            _onFileRead = onFileRead;
            foreach (Transform child in _fileList)
            {
                Destroy(child.gameObject);
            }

            string[] files = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json") : new string[0];
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                GameObject entry = Instantiate(_fileEntryPrefab);
                entry.GetComponent<TableEntry>().Init(Path.GetFileName(file), OnFileSelected);
                entry.transform.SetParent(_fileList);
            }
            _browser.SetActive(true);
        }

        /// <summary>
        /// Closes the browser without picking a file.
        /// </summary>
        public void CloseBrowser()
        {
            _browser.SetActive(false);
        }

        private void OnFileSelected(string fileName)
        {
            CloseBrowser();
            _onFileRead(File.ReadAllText(Path.Combine(Folder, fileName)));
        }
    }
}
