// Stand-in for ReactiveUI.Legacy's derived collections (not served here): a read-only, filtered and
// sorted view of a ReactiveList that follows the list and re-sorts when a tracked item changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace ReactiveUI.Legacy
{
    public interface IReactiveDerivedList<T> : IReadOnlyList<T>, INotifyCollectionChanged, IDisposable
    {
    }

    internal sealed class ReactiveDerivedList<TSource, T> : IReactiveDerivedList<T>
    {
        private readonly ReactiveList<TSource> _source;
        private readonly Func<TSource, T> _selector;
        private readonly Func<TSource, bool> _filter;
        private readonly Comparer<T> _comparer;
        private List<T> _items = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ReactiveDerivedList(ReactiveList<TSource> source, Func<TSource, T> selector, Func<TSource, bool> filter, Func<T, T, int> orderer)
        {
            _source = source;
            _selector = selector;
            _filter = filter;
            _comparer = Comparer<T>.Create((x, y) => orderer(x, y));
            _source.CollectionChanged += OnSourceChanged;
            _source.ItemChanged += Rebuild;
            Rebuild();
        }

        public int Count => _items.Count;
        public T this[int index] => _items[index];
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            var items = _source.ToList().Where(_filter).Select(_selector).OrderBy(x => x, _comparer).ToList();
            if (items.SequenceEqual(_items)) return;
            _items = items;
            // Every change is announced as one Reset after a full rebuild and re-sort, and nothing
            // is announced when the rebuilt items equal the old ones; ReactiveUI's derived
            // collection raises separate Add, Remove and Move changes.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Dispose()
        {
            _source.CollectionChanged -= OnSourceChanged;
            _source.ItemChanged -= Rebuild;
        }
    }
}
