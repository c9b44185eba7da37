// Stand-in for Xamarin.Forms (not served here): property storage with change notification, bindings,
// binding-context inheritance, styles, and the element tree.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Property values are kept in a dictionary under the calling property's name and read and
    /// written through protected Get and Set. In Xamarin.Forms, BindableObject instead stores
    /// values per BindableProperty and exposes public GetValue and SetValue.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged, INotifyPropertyChanging
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly HashSet<string> _local = new HashSet<string>();
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();
        readonly Dictionary<string, Binding> _bindings = new Dictionary<string, Binding>();
        object _context;
        bool _contextSet, _styling;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => _context;
            set { _contextSet = true; SetContext(value); }
        }

        internal void InheritContext(object value)
        {
            if (!_contextSet) SetContext(value);
        }

        void SetContext(object value)
        {
            if (ReferenceEquals(_context, value)) return;
            OnPropertyChanging(nameof(BindingContext));
            _context = value;
            foreach (var b in _bindings.Values) b.Attach(value);
            OnPropertyChanged(nameof(BindingContext));
            OnBindingContextChanged();
            foreach (var child in ContextChildren) child.InheritContext(value);
        }

        internal virtual IEnumerable<BindableObject> ContextChildren => Enumerable.Empty<BindableObject>();

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected T Get<T>(T defaultValue = default, [CallerMemberName] string name = null)
        {
            lock (_values) return _values.TryGetValue(name, out var v) ? (T)v : defaultValue;
        }

        protected bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            if (!_styling) _local.Add(name);
            lock (_values)
                if (_values.TryGetValue(name, out var old) && Equals(old, value)) return false;
            OnPropertyChanging(name);
            lock (_values) _values[name] = value;
            OnPropertyChanged(name);
            return true;
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) =>
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        // A value from a Style: only where the property has no local value.
        internal void SetFromStyle(string name, object value)
        {
            if (_local.Contains(name)) return;
            var p = Xaml.XamlLoader.FindProperty(GetType(), name) ?? throw new InvalidOperationException($"No property {name} on {GetType().Name}");
            _styling = true;
            try { p.SetValue(this, Xaml.XamlLoader.ConvertTo(value, p.PropertyType, null)); }
            finally { _styling = false; }
        }

        internal void SetBinding(string property, string path)
        {
            var b = new Binding(this, property, path);
            _bindings[property] = b;
            b.Attach(_context);
        }
    }

    // {Binding Path}: one-way from the binding context's property, following its PropertyChanged.
    sealed class Binding
    {
        readonly BindableObject _target;
        readonly System.Reflection.PropertyInfo _property;
        readonly string _path;
        INotifyPropertyChanged _source;

        public Binding(BindableObject target, string property, string path)
        {
            _target = target;
            _property = Xaml.XamlLoader.FindProperty(target.GetType(), property);
            _path = path;
        }

        public void Attach(object source)
        {
            if (_source != null) _source.PropertyChanged -= Changed;
            _source = source as INotifyPropertyChanged;
            if (_source != null) _source.PropertyChanged += Changed;
            if (source != null) Apply(source);
        }

        void Changed(object sender, PropertyChangedEventArgs e)
        {
            // A dotted path such as "A.B" reapplies only when the source raises that whole string,
            // and changes inside nested objects go unseen. Xamarin.Forms instead listens to each
            // object along the path.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _path) Apply(sender);
        }

        /// <summary>
        /// Values flow only from source to target here. Xamarin.Forms also has TwoWay and
        /// OneWayToSource modes, and binds Entry.Text two-way by default, so a changed Entry.Text
        /// never reaches the source here.
        /// </summary>
        void Apply(object source)
        {
            object value = source;
            if (!string.IsNullOrEmpty(_path) && _path != ".")
                foreach (var part in _path.Split('.'))
                {
                    var p = value?.GetType().GetProperty(part);
                    if (p == null) return; // not on this context: leave the target as it is
                    value = p.GetValue(value);
                }
            _property.SetValue(_target, Xaml.XamlLoader.ConvertTo(value, _property.PropertyType, null));
        }
    }

    public abstract class Element : BindableObject
    {
        Element _parent;
        internal Dictionary<string, object> NameScope;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                OnPropertyChanging();
                _parent = value;
                if (value != null) { InheritContext(value.BindingContext); ApplyImplicitStyles(this); }
                OnPropertyChanged();
            }
        }

        public string StyleId { get => Get<string>(); set => Set(value); }

        public IList<Effect> Effects { get; } = new List<Effect>();

        public T FindByName<T>(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out var v) ? (T)v : default;
            return default;
        }

        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        internal override IEnumerable<BindableObject> ContextChildren => LogicalChildren;

        internal IEnumerable<Element> Descendants() => LogicalChildren.SelectMany(c => new[] { c }.Concat(c.Descendants()));

        // Implicit styles (x:Key-less, keyed by the target type) from the resources up the tree, then the application's.
        internal static void ApplyImplicitStyles(Element root)
        {
            foreach (var e in new[] { root }.Concat(root.Descendants()).OfType<VisualElement>())
            {
                if (e.Style != null) continue;
                var key = e.GetType().FullName;
                object style = null;
                for (Element p = e; p != null && style == null; p = p.Parent) LookupResource(p, key, out style);
                if (style != null || LookupResource(Application.Current, key, out style)) e.Style = (Style)style;
            }
        }

        internal static bool LookupResource(object owner, string key, out object value)
        {
            value = null;
            var dict = owner as ResourceDictionary ?? (owner as VisualElement)?.ResourcesOrNull ?? (owner as Application)?.Resources;
            return dict != null && dict.TryGetValue(key, out value);
        }

        internal void Adopt(Element child)
        {
            if (child != null) child.Parent = this;
        }
    }

    // A child collection that parents what is added to it.
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element _owner;
        internal ElementCollection(Element owner) { _owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this) item.Parent = null;
            base.ClearItems();
        }
    }
}
