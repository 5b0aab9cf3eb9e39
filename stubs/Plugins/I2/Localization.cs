// Stand-in for I2 Localization (asset-store package, namespace I2.Loc): ScriptLocalization.Get, LocalizationManager
// (current language, language names) and the Localize component, which writes the translation of its term into
// the Text or TextMeshPro text of its GameObject. Terms come from the game's Resources/I2Languages.json,
// { "<language code>": { "<term>": "<text>", ... }, ... }; a term with no translation reads as the term itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using PluginStandIns;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string PrefsKey = "I2 Language";

        // The names of the languages that Resources/I2Languages.json holds.
        static readonly Dictionary<string, string> LanguageNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "en", "English" }, { "fr", "French" }
        };

        static Dictionary<string, Dictionary<string, string>> _terms;   // language code -> term -> text
        static List<string> _codes;                                      // in file order; the first is the default
        static string _current;

        // Raised when the language changes; Localize components redraw.
        public static event Action OnLocalizeEvent;

        public static string CurrentLanguageCode
        {
            get { Load(); return _current; }
            set
            {
                Load();
                if (string.IsNullOrEmpty(value) || value == _current) return;
                if (!_terms.ContainsKey(value)) Debug.LogWarning("I2 Localization: no terms for language '" + value + "'");
                _current = value;
                PlayerPrefs.SetString(PrefsKey, value);
                if (OnLocalizeEvent != null) OnLocalizeEvent();
            }
        }

        // The English name of a language code ("fr" -> "French"); null for an unknown code.
        public static string GetLanguageFromCode(string code)
        {
            if (string.IsNullOrEmpty(code)) return null;
            string name;
            return LanguageNames.TryGetValue(code, out name) ? name : null;
        }

        // The text of a term in the current language, else in the default language; null when there is none.
        public static string GetTranslation(string term)
        {
            if (string.IsNullOrEmpty(term)) return null;
            Load();
            string text;
            Dictionary<string, string> terms;
            if (_terms.TryGetValue(_current, out terms) && terms.TryGetValue(term, out text)) return text;
            if (_codes.Count > 0 && _terms[_codes[0]].TryGetValue(term, out text)) return text;
            return null;
        }

        static void Load()
        {
            if (_terms != null) return;
            _terms = new Dictionary<string, Dictionary<string, string>>();
            _codes = new List<string>();
            TextAsset file = Resources.Load<TextAsset>("I2Languages");
            if (file == null) Debug.LogWarning("I2 Localization: Resources/I2Languages not found; terms read as themselves");
            else
            {
                try
                {
                    Dictionary<string, object> all = Json.Parse(file.text) as Dictionary<string, object>;
                    if (all != null)
                        foreach (KeyValuePair<string, object> lang in all)
                        {
                            Dictionary<string, object> raw = lang.Value as Dictionary<string, object>;
                            if (raw == null) continue;
                            Dictionary<string, string> terms = new Dictionary<string, string>();
                            foreach (KeyValuePair<string, object> t in raw) if (t.Value != null) terms[t.Key] = t.Value.ToString();
                            _terms[lang.Key] = terms;
                            _codes.Add(lang.Key);
                        }
                }
                catch (Exception e) { Debug.LogError("I2 Localization: cannot read I2Languages: " + e.Message); }
            }
            // The saved choice, else the device language when there are terms for it, else the default language.
            string saved = PlayerPrefs.GetString(PrefsKey, "");
            string device = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (saved.Length > 0 && _terms.ContainsKey(saved)) _current = saved;
            else if (_terms.ContainsKey(device)) _current = device;
            else _current = _codes.Count > 0 ? _codes[0] : "en";
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string term)
        {
            return LocalizationManager.GetTranslation(term) ?? term;
        }
    }

    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm = "";
        [SerializeField] string mTermSecondary = "";

        public string Term { get { return mTerm; } set { mTerm = value ?? ""; } }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        public void SetTerm(string primary)
        {
            SetTerm(primary, null);
        }

        // Empty terms leave the current ones.
        public void SetTerm(string primary, string secondary)
        {
            if (!string.IsNullOrEmpty(primary)) mTerm = primary;
            if (!string.IsNullOrEmpty(secondary)) mTermSecondary = secondary;
            OnLocalize();
        }

        // Writes the translation of the term into this object's text.
        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(mTerm)) return;
            string text = ScriptLocalization.Get(mTerm);
            UnityEngine.UI.Text uiText = GetComponent<UnityEngine.UI.Text>();
            if (uiText != null) { uiText.text = text; return; }
            TMPro.TMP_Text tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null) { tmp.text = text; return; }
            Debug.LogWarning("Localize on " + name + ": no Text or TextMeshPro to write '" + mTerm + "' into");
        }
    }
}
