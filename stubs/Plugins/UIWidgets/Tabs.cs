// Stand-in for UIWidgets (asset-store package "New UI Widgets"): Tabs, TabsIcons, Tab, TabIcons, TabIconButton and
// TabButtonComponent. Tabs makes a default and an active button per tab (clones of DefaultTabButton/ActiveTabButton,
// named after the tab, in Container); selecting a tab shows its TabObject and active button, hides the others and
// raises OnTabSelect with the tab's index.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
    [Serializable]
    public class Tab
    {
        public string Name;
        public GameObject TabObject;
    }

    [Serializable]
    public class TabIcons : Tab
    {
        public Sprite IconDefault;
        public Sprite IconActive;
    }

    public class TabSelectEvent : UnityEvent<int>
    {
    }

    // Put on a button of TabsIcons: it shows the tab's name and default icon.
    public class TabIconButton : MonoBehaviour
    {
        public Text Name;
        public Image Icon;
        public bool SetNativeSize;

        public virtual void SetData(TabIcons tab)
        {
            if (Name != null) Name.text = tab.Name;
            if (Icon == null) return;
            Icon.sprite = tab.IconDefault;
            if (SetNativeSize) Icon.SetNativeSize();
            Icon.color = Icon.sprite == null ? Color.clear : Color.white;
        }
    }

    // Tabs whose buttons carry a TabIconButton, given the whole TabIcons.
    public class TabsIcons : Tabs
    {
        protected override void SetButtonName(Button button, int index)
        {
            button.gameObject.SetActive(true);
            button.GetComponent<TabIconButton>().SetData((TabIcons)TabObjects[index]);
        }
    }

    // Put on a tab button to receive the whole tab instead of just its name.
    public class TabButtonComponent : MonoBehaviour
    {
        public Text Name;

        public virtual void SetButtonData(Tab tab)
        {
            if (Name != null) Name.text = tab.Name;
        }
    }

    public class Tabs : MonoBehaviour
    {
        public Transform Container;
        public Button DefaultTabButton;
        public Button ActiveTabButton;
        // The tab selected at start (the first tab when empty).
        public string DefaultTabName = "";
        [SerializeField] Tab[] tabObjects = new Tab[0];

        readonly List<Button> _defaultButtons = new List<Button>();
        readonly List<Button> _activeButtons = new List<Button>();
        bool _started;

        public Tab[] TabObjects
        {
            get { return tabObjects; }
            set
            {
                tabObjects = value ?? new Tab[0];
                if (_started) { MakeButtons(); SelectTab(FirstName()); }
            }
        }

        public Tab SelectedTab { get; protected set; }

        public TabSelectEvent OnTabSelect = new TabSelectEvent();

        public virtual void Start()
        {
            if (_started) return;
            _started = true;
            MakeButtons();
            string first = FirstName();
            if (first != null) SelectTab(first);
        }

        string FirstName()
        {
            if (!string.IsNullOrEmpty(DefaultTabName) && Array.Exists(tabObjects, t => t != null && t.Name == DefaultTabName))
                return DefaultTabName;
            return tabObjects.Length > 0 && tabObjects[0] != null ? tabObjects[0].Name : null;
        }

        // Shows the tab of that name and hides the others.
        public void SelectTab(string tabName)
        {
            if (!_started) Start();
            int index = Array.FindIndex(tabObjects, t => t != null && t.Name == tabName);
            if (index < 0) throw new ArgumentException("Tabs " + name + ": no tab named '" + tabName + "'");
            for (int i = 0; i < tabObjects.Length; i++)
            {
                bool on = i == index;
                if (tabObjects[i] != null && tabObjects[i].TabObject != null) tabObjects[i].TabObject.SetActive(on);
                if (i < _defaultButtons.Count && _defaultButtons[i] != null) _defaultButtons[i].gameObject.SetActive(!on);
                if (i < _activeButtons.Count && _activeButtons[i] != null) _activeButtons[i].gameObject.SetActive(on);
            }
            SelectedTab = tabObjects[index];
            OnTabSelect.Invoke(index);
        }

        // Labels a tab button (called for both buttons of each tab).
        protected virtual void SetButtonName(Button button, int index)
        {
            button.gameObject.SetActive(true);
            Text label = button.GetComponentInChildren<Text>();
            if (label != null) label.text = TabObjects[index].Name;
        }

        void MakeButtons()
        {
            foreach (Button b in _defaultButtons) if (b != null) Destroy(b.gameObject);
            foreach (Button b in _activeButtons) if (b != null) Destroy(b.gameObject);
            _defaultButtons.Clear();
            _activeButtons.Clear();
            if (DefaultTabButton != null) DefaultTabButton.gameObject.SetActive(false);
            if (ActiveTabButton != null) ActiveTabButton.gameObject.SetActive(false);
            for (int i = 0; i < tabObjects.Length; i++)
            {
                if (tabObjects[i] == null) continue;
                string tabName = tabObjects[i].Name;
                _defaultButtons.Add(MakeButton(DefaultTabButton, i));
                Button active = MakeButton(ActiveTabButton, i);
                _activeButtons.Add(active);
                Button plain = _defaultButtons[_defaultButtons.Count - 1];
                if (plain != null) plain.onClick.AddListener(() => SelectTab(tabName));
            }
        }

        Button MakeButton(Button template, int index)
        {
            if (template == null) return null;
            Button b = Instantiate(template);
            b.name = tabObjects[index].Name;
            b.transform.SetParent(Container != null ? Container : transform, false);
            SetButtonName(b, index);
            return b;
        }
    }
}
