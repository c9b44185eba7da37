// Stand-in for ReactiveUI.Legacy's ReactiveList (not served here): a list that tells bindings and
// observers about its changes, optionally tracks its items' property changes, and feeds derived lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Subjects;

namespace ReactiveUI.Legacy
{
    public class ReactiveList<T> : IList<T>, IList, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly List<T> _items = new List<T>();
        private readonly Subject<NotifyCollectionChangedEventArgs> _changed = new Subject<NotifyCollectionChangedEventArgs>();
        private readonly Subject<int> _countChanged = new Subject<int>();
        private bool _tracking;
        private int _lastCount;

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Item property changes surface only as this internal event with no arguments, for derived
        /// lists, while ReactiveUI's ReactiveList publishes them as the public ItemChanged and
        /// ItemChanging observables.
        /// </summary>
        internal event Action ItemChanged;

        public IObservable<NotifyCollectionChangedEventArgs> Changed => _changed;
        public IObservable<int> CountChanged => _countChanged;

        public bool ChangeTrackingEnabled
        {
            get => _tracking;
            set
            {
                if (value == _tracking) return;
                _tracking = value;
                foreach (var item in _items) Track(item, value);
            }
        }

        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                var old = _items[index];
                Track(old, false);
                _items[index] = value;
                Track(value, true);
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public void Add(T item) => Insert(_items.Count, item);

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            Track(item, true);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void AddRange(IEnumerable<T> items)
        {
            var added = new List<T>(items);
            _items.AddRange(added);
            foreach (var item in added) Track(item, true);
            // AddRange announces a single Reset whatever the count, while ReactiveUI's list sends
            // single Add changes for short ranges and resets only above its threshold.
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Remove(T item)
        {
            var index = _items.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = _items[index];
            _items.RemoveAt(index);
            Track(item, false);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            foreach (var item in _items) Track(item, false);
            _items.Clear();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int IndexOf(T item) => _items.IndexOf(item);
        public bool Contains(T item) => _items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => _items;
        int IList.Add(object value) { Add((T)value); return _items.Count - 1; }
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

        /// <summary>
        /// Selector, filter and orderer are all required here with no null default, while
        /// ReactiveUI's CreateDerivedCollection takes the filter, orderer and more as optional
        /// arguments.
        /// </summary>
        public IReactiveDerivedList<TNew> CreateDerivedCollection<TNew>(Func<T, TNew> selector, Func<T, bool> filter, Func<TNew, TNew, int> orderer) =>
            new ReactiveDerivedList<T, TNew>(this, selector, filter, orderer);

        private void Track(T item, bool on)
        {
            if (!_tracking || !(item is INotifyPropertyChanged npc)) return;
            if (on) npc.PropertyChanged += OnItemPropertyChanged;
            else npc.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) => ItemChanged?.Invoke();

        private void Raise(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
            if (_items.Count != _lastCount) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            _changed.OnNext(args);
            if (_items.Count != _lastCount)
            {
                _lastCount = _items.Count;
                _countChanged.OnNext(_lastCount);
            }
        }
    }
}
