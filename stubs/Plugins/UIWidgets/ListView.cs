// Stand-in for UIWidgets (asset-store package "New UI Widgets", the older API with a public virtual Start()):
// ListViewCustom<TComponent, TItem>, TileView<TComponent, TItem>, ListViewItem and IResizableItem. A list keeps one
// component per item, cloned from DefaultItem into Container and named after it with the item's index, and fills
// it through SetData (no virtualization).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UIWidgets
{
    // An item whose listed objects are resized with it.
    public interface IResizableItem
    {
        GameObject[] ObjectsToResize { get; }
    }

    // The component on each row of a list.
    public class ListViewItem : UIBehaviour
    {
        // The row's index in the list's DataSource.
        public int Index { get; set; } = -1;
    }

    public class ListViewCustom<TComponent, TItem> : MonoBehaviour where TComponent : ListViewItem
    {
        // The row template; it is hidden and cloned once per item.
        public TComponent DefaultItem;
        // Where the rows go.
        public Transform Container;
        [SerializeField] ScrollRect scrollRect;

        ObservableList<TItem> _dataSource;
        Func<IEnumerable<TItem>, IEnumerable<TItem>> _sortFunc;
        readonly List<TComponent> _rows = new List<TComponent>();
        readonly List<TComponent> _spare = new List<TComponent>();
        bool _started, _sorting;

        public ScrollRect ScrollRect { get { return scrollRect; } set { scrollRect = value; } }

        // The items; every change to it updates the rows.
        public ObservableList<TItem> DataSource
        {
            get
            {
                if (_dataSource == null) Attach(new ObservableList<TItem>());
                return _dataSource;
            }
            set { SetNewItems(value); }
        }

        // When set, the items are kept in the order it returns.
        public Func<IEnumerable<TItem>, IEnumerable<TItem>> SortFunc
        {
            get { return _sortFunc; }
            set { _sortFunc = value; if (_dataSource != null) OnDataChanged(); }
        }

        protected virtual void Awake()
        {
            Start();
        }

        public virtual void Start()
        {
            if (_started) return;
            _started = true;
            HideTemplate();
            if (_dataSource == null) Attach(new ObservableList<TItem>());
            UpdateView();
        }

        public virtual int Add(TItem item)
        {
            DataSource.Add(item);
            return DataSource.IndexOf(item);
        }

        // Removes the item; returns its former index, or -1 if it was not in the list.
        public virtual int Remove(TItem item)
        {
            int index = DataSource.IndexOf(item);
            if (index < 0) return -1;
            DataSource.RemoveAt(index);
            return index;
        }

        public virtual void Clear()
        {
            DataSource.Clear();
        }

        // Refills every row from its item (after items changed in place).
        public virtual void UpdateItems()
        {
            UpdateView();
        }

        // Lays the rows out again.
        public virtual void Resize()
        {
            UpdateView();
        }

        // The row component of the item at index, or null.
        public TComponent GetItem(int index)
        {
            return index >= 0 && index < _rows.Count ? _rows[index] : null;
        }

        protected virtual void SetNewItems(ObservableList<TItem> newItems)
        {
            Attach(newItems ?? new ObservableList<TItem>());
            OnDataChanged();
        }

        // Fills a row from its item.
        protected virtual void SetData(TComponent component, TItem item)
        {
        }

        void Attach(ObservableList<TItem> list)
        {
            if (_dataSource != null) _dataSource.OnChange -= OnDataChanged;
            _dataSource = list;
            _dataSource.OnChange += OnDataChanged;
        }

        void OnDataChanged()
        {
            if (_sorting) return;
            if (_sortFunc != null)
            {
                List<TItem> sorted = _sortFunc(_dataSource.ToList()).ToList();
                _sorting = true;
                try { _dataSource.Reset(sorted); }
                finally { _sorting = false; }
            }
            UpdateView();
        }

        void HideTemplate()
        {
            if (DefaultItem != null && DefaultItem.gameObject.activeSelf) DefaultItem.gameObject.SetActive(false);
        }

        void UpdateView()
        {
            if (_dataSource == null) return;
            HideTemplate();
            int count = _dataSource.Count;
            _rows.RemoveAll(r => r == null);
            _spare.RemoveAll(r => r == null);
            while (_rows.Count > count)
            {
                TComponent row = _rows[_rows.Count - 1];
                _rows.RemoveAt(_rows.Count - 1);
                row.gameObject.SetActive(false);
                _spare.Add(row);
            }
            while (_rows.Count < count)
            {
                TComponent row = NewRow();
                if (row == null) break;
                _rows.Add(row);
            }
            for (int i = 0; i < _rows.Count; i++)
            {
                TComponent row = _rows[i];
                row.Index = i;
                row.name = DefaultItem.name + i;
                row.transform.SetAsLastSibling();
                SetData(row, _dataSource[i]);
            }
        }

        TComponent NewRow()
        {
            TComponent row;
            if (_spare.Count > 0)
            {
                row = _spare[_spare.Count - 1];
                _spare.RemoveAt(_spare.Count - 1);
            }
            else
            {
                if (DefaultItem == null)
                {
                    Debug.LogError("ListView " + name + ": no DefaultItem to make rows from");
                    return null;
                }
                row = Instantiate(DefaultItem);
                row.transform.SetParent(Container != null ? Container : transform, false);
            }
            row.gameObject.SetActive(true);
            return row;
        }
    }

    public class TileView<TComponent, TItem> : ListViewCustom<TComponent, TItem> where TComponent : ListViewItem
    {
    }
}
