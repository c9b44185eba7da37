// Stand-in for Xamarin.Forms (not served here): ListView with grouping, templates, selection, cells and their context menus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        readonly Func<object> _load;
        public DataTemplate(Func<object> loadTemplate) { _load = loadTemplate; }
        public object CreateContent() => _load();
    }

    public class MenuItem : Element
    {
        public event EventHandler Clicked;
        public string Text { get => Get<string>(); set => Set(value); }
        internal void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public abstract class Cell : Element
    {
        protected Cell() { ContextActions = new ElementCollection<MenuItem>(this); }
        public IList<MenuItem> ContextActions { get; }
        internal override IEnumerable<Element> LogicalChildren => ContextActions.ToList();
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View
        {
            get => Get<View>();
            set { var old = View; if (Set(value)) { if (old != null) old.Parent = null; Adopt(value); } }
        }

        internal override IEnumerable<Element> LogicalChildren => View == null ? base.LogicalChildren : base.LogicalChildren.Append(View);
    }

    public class ListView : View
    {
        // A shown row: a group header or an item, with the cell made from the template (null without one).
        internal sealed class Row
        {
            public object Item;
            public Cell Cell;
            public bool IsHeader;
        }

        readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();
        List<Row> _rows = new List<Row>();

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public IEnumerable ItemsSource
        {
            get => Get<IEnumerable>();
            set { if (Set(value)) Rebuild(); }
        }

        public bool IsGroupingEnabled { get => Get<bool>(); set { if (Set(value)) Rebuild(); } }
        public bool HasUnevenRows { get => Get<bool>(); set => Set(value); }
        public DataTemplate ItemTemplate { get => Get<DataTemplate>(); set { if (Set(value)) Rebuild(); } }
        public DataTemplate GroupHeaderTemplate { get => Get<DataTemplate>(); set { if (Set(value)) Rebuild(); } }

        public object SelectedItem
        {
            get => Get<object>();
            set { if (Set(value)) ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value)); }
        }

        internal IReadOnlyList<Row> Rows => _rows;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_rows.Where(r => r.Cell != null).Select(r => r.Cell));

        void Watch(object collection)
        {
            if (collection is INotifyCollectionChanged n) { n.CollectionChanged += OnCollectionChanged; _watched.Add(n); }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        /// <summary>
        /// Every collection change rebuilds all rows with freshly created cells, whereas
        /// Xamarin.Forms updates only the affected rows.
        /// </summary>
        void Rebuild()
        {
            lock (_watched)
            {
                foreach (var n in _watched) n.CollectionChanged -= OnCollectionChanged;
                _watched.Clear();
                var rows = new List<Row>();
                var source = ItemsSource;
                Watch(source);
                foreach (var item in source?.Cast<object>().ToList() ?? new List<object>())
                {
                    if (!IsGroupingEnabled) { rows.Add(NewRow(item, ItemTemplate, false)); continue; }
                    rows.Add(NewRow(item, GroupHeaderTemplate, true));
                    Watch(item);
                    rows.AddRange(((IEnumerable)item).Cast<object>().ToList().Select(i => NewRow(i, ItemTemplate, false)));
                }
                foreach (var old in _rows) if (old.Cell != null) old.Cell.Parent = null;
                _rows = rows;
            }
        }

        Row NewRow(object item, DataTemplate template, bool header)
        {
            // With no template the row gets no cell. Xamarin.Forms instead shows the item's
            // ToString() in a TextCell.
            var cell = template?.CreateContent() as Cell;
            if (cell != null)
            {
                cell.BindingContext = item;
                cell.Parent = this;
            }
            return new Row { Item = item, Cell = cell, IsHeader = header };
        }
    }
}
