// Stand-in for UIWidgets (asset-store package "New UI Widgets"): ObservableList<T>, a list that raises OnChange
// whenever its items change.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UIWidgets
{
    public class ObservableList<T> : IList<T>
    {
        readonly List<T> _items;
        // Raised after every change.
        public event Action OnChange;

        public ObservableList() { _items = new List<T>(); }
        public ObservableList(IEnumerable<T> items) { _items = new List<T>(items); }

        public int Count { get { return _items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public T this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; Changed(); }
        }

        void Changed()
        {
            if (OnChange != null) OnChange();
        }

        public void Add(T item) { _items.Add(item); Changed(); }

        public void Insert(int index, T item) { _items.Insert(index, item); Changed(); }

        public bool Remove(T item)
        {
            if (!_items.Remove(item)) return false;
            Changed();
            return true;
        }

        public void RemoveAt(int index) { _items.RemoveAt(index); Changed(); }

        public void Clear()
        {
            if (_items.Count == 0) return;
            _items.Clear();
            Changed();
        }

        public bool Contains(T item) { return _items.Contains(item); }
        public int IndexOf(T item) { return _items.IndexOf(item); }
        public void CopyTo(T[] array, int arrayIndex) { _items.CopyTo(array, arrayIndex); }
        public T Find(Predicate<T> match) { return _items.Find(match); }

        public void Sort(Comparison<T> comparison) { _items.Sort(comparison); Changed(); }

        // Replaces the items with the given sequence, raising OnChange once.
        public void Reset(IEnumerable<T> items)
        {
            List<T> copy = new List<T>(items);
            _items.Clear();
            _items.AddRange(copy);
            Changed();
        }

        public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
    }
}
