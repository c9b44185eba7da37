// Stand-in for Xamarin.Forms (not served here): the visual elements, controls and layouts the app's pages use,
// with a simple fixed layout pass that sets X, Y, Width and Height.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class VisualElement : Element
    {
        ResourceDictionary _resources;

        public Color BackgroundColor { get => Get<Color>(); set => Set(value); }
        public bool IsVisible { get => Get(true); set => Set(value); }
        public bool IsFocused { get => Get<bool>(); internal set => Set(value); }
        public double WidthRequest { get => Get(-1d); set => Set(value); }
        public double HeightRequest { get => Get(-1d); set => Set(value); }
        public double X { get => Get<double>(); private set => Set(value); }
        public double Y { get => Get<double>(); private set => Set(value); }
        public double Width { get => Get(-1d); private set => Set(value); }
        public double Height { get => Get(-1d); private set => Set(value); }

        public Style Style
        {
            get => Get<Style>();
            set { if (Set(value)) value?.Apply(this); }
        }

        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        internal ResourceDictionary ResourcesOrNull => _resources;

        public void Unfocus() => IsFocused = false;

        // Layout: place at (x, y) within `available` width; height from HeightRequest or the content.
        internal void Arrange(double x, double y, double available)
        {
            // A single fixed pass sets sizes with no measuring, unlike the measured layout of
            // Xamarin.Forms. Width comes from WidthRequest or the available width, height from
            // HeightRequest or the children, and a leaf defaults to 40.
            X = x;
            Y = y;
            Width = WidthRequest >= 0 ? WidthRequest : NaturalWidth(available);
            var h = ArrangeChildren();
            Height = HeightRequest >= 0 ? HeightRequest : h;
        }

        internal void SetHeight(double h) => Height = h;

        internal virtual double NaturalWidth(double available) => available;
        internal virtual double ArrangeChildren() => 40;

        /// <summary>
        /// Text width is estimated as 9 units per character plus 16 rather than measured. For
        /// example, "Save" gives 4 * 9 + 16 = 52, capped at the available width. A Fill option,
        /// outside a RelativeLayout, takes the whole width.
        /// </summary>
        internal double TextWidth(string text, double available) =>
            ((View)this).HorizontalOptions.Fills && !(Parent is RelativeLayout) ? available : Math.Min(available, (text ?? "").Length * 9 + 16);
    }

    public class View : VisualElement
    {
        public View() { GestureRecognizers = new ElementCollection<GestureRecognizer>(this); }
        public Thickness Margin { get => Get<Thickness>(); set => Set(value); }
        public LayoutOptions HorizontalOptions { get => Get<LayoutOptions>(); set => Set(value); }
        public LayoutOptions VerticalOptions { get => Get<LayoutOptions>(); set => Set(value); }
        public IList<GestureRecognizer> GestureRecognizers { get; }
        internal override IEnumerable<Element> LogicalChildren => GestureRecognizers;
    }

    public class GestureRecognizer : Element { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
    }

    public class Label : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public double FontSize { get => Get(14d); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
        public TextAlignment VerticalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
        internal override double NaturalWidth(double available) => TextWidth(Text, available);
    }

    public class Button : View
    {
        public event EventHandler Clicked;
        public string Text { get => Get<string>(); set => Set(value); }
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }
        public FileImageSource Image { get => Get<FileImageSource>(); set => Set(value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public Color BorderColor { get => Get<Color>(); set => Set(value); }
        public double BorderWidth { get => Get(-1d); set => Set(value); }
        public double FontSize { get => Get(14d); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        internal override double NaturalWidth(double available) => TextWidth(Text, available);

        internal bool IsEnabledByCommand => Command == null || Command.CanExecute(CommandParameter);

        // A tap: the command (when it can execute), then Clicked, as Xamarin.Forms does.
        internal bool SendClicked()
        {
            if (!IsEnabledByCommand) return false;
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }

    public class Entry : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public Keyboard Keyboard { get => Get<Keyboard>(); set => Set(value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public Color PlaceholderColor { get => Get<Color>(); set => Set(value); }
    }

    public class DatePicker : View
    {
        public event EventHandler<DateChangedEventArgs> DateSelected;

        public DateTime Date
        {
            get => Get(DateTime.Today);
            set
            {
                var old = Date;
                if (value < MinimumDate) value = MinimumDate;
                if (Set(value.Date) && old != value.Date) DateSelected?.Invoke(this, new DateChangedEventArgs(old, value.Date));
            }
        }

        public DateTime MinimumDate
        {
            get => Get(new DateTime(1900, 1, 1));
            set { Set(value.Date); if (Date < value.Date) Date = value; }
        }
    }

    public class TimePicker : View
    {
        public TimeSpan Time { get => Get<TimeSpan>(); set => Set(value); }
    }

    public class CheckBox : View
    {
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
        public Color Color { get => Get<Color>(); set => Set(value); }

        public bool IsChecked
        {
            get => Get<bool>();
            set { if (Set(value)) CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value)); }
        }
    }

    public class Image : View
    {
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public Aspect Aspect { get => Get<Aspect>(); set => Set(value); }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get => Get<bool>(); set => Set(value); }
    }

    public class BoxView : View { }

    public abstract class Layout : View
    {
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        public void ForceLayout()
        {
            // This only rearranges children, and only once the element has been arranged (Width is
            // no longer -1). The element's own size is not recomputed, unlike a full layout pass
            // in Xamarin.Forms.
            if (Width >= 0) ArrangeChildren();
        }

        internal IEnumerable<View> Visible(IEnumerable<View> views) => views.Where(v => v != null && v.IsVisible);
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> _children;
        protected Layout() { _children = NewChildren(); }
        internal virtual ElementCollection<T> NewChildren() => new ElementCollection<T>(this);
        public IList<T> Children => _children;
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_children.ToList());
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get => Get<StackOrientation>(); set => Set(value); }
        public double Spacing { get => Get(6d); set => Set(value); }

        internal override double ArrangeChildren()
        {
            double pos = 0, size = 0;
            foreach (var c in Visible(Children.ToList()))
            {
                if (Orientation == StackOrientation.Vertical)
                {
                    // Vertical stacking starts at 0, ignoring Padding.Top and Bottom, and the
                    // horizontal branch ignores Padding.Left, whereas Xamarin.Forms honours all
                    // four sides.
                    c.Arrange(Padding.Left, pos, Width - Padding.Left - Padding.Right);
                    pos += c.Height + Spacing;
                }
                else
                {
                    c.Arrange(pos, Padding.Top, Math.Max(0, Width - pos));
                    pos += c.Width + Spacing;
                    size = Math.Max(size, c.Height);
                }
            }
            // The vertical height includes a spacing after the last child. For example, two
            // 40-high children with spacing 6 give 92 here, where Xamarin.Forms gives 86.
            return Orientation == StackOrientation.Vertical ? pos : size;
        }
    }

    public class RowDefinition { public GridLength Height { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }

    public class Grid : Layout<View>
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(BindableObject view, int value) => view.Attached["Grid.Row"] = value;
        public static void SetColumn(BindableObject view, int value) => view.Attached["Grid.Column"] = value;
        public static void SetColumnSpan(BindableObject view, int value) => view.Attached["Grid.ColumnSpan"] = value;
        internal static int GetInt(BindableObject view, string name, int def) => view.Attached.TryGetValue(name, out var v) ? (int)v : def;
        internal static int GetRow(BindableObject view) => GetInt(view, "Grid.Row", 0);

        // Children in row order (the screen reads a grid top to bottom).
        internal IEnumerable<View> InRowOrder => Children.ToList().OrderBy(GetRow);

        internal override double ArrangeChildren()
        {
            // All columns get equal width, ignoring ColumnDefinition and RowDefinition sizes
            // (Absolute, Star, Auto) that Xamarin.Forms applies. For example, a width of 412 with
            // 3 columns gives about 137.33 each, and a row with no visible children takes no
            // height.
            var columnWidth = Width / Math.Max(1, ColumnDefinitions.Count);
            double y = 0;
            foreach (var row in Visible(InRowOrder).GroupBy(GetRow))
            {
                double h = 0;
                foreach (var c in row)
                {
                    c.Arrange(GetInt(c, "Grid.Column", 0) * columnWidth, y, GetInt(c, "Grid.ColumnSpan", 1) * columnWidth);
                    h = Math.Max(h, c.Height);
                }
                y += h;
            }
            return y;
        }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public View Content
        {
            get => Get<View>();
            set { var old = Content; if (Set(value)) { if (old != null) old.Parent = null; Adopt(value); } }
        }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Append(Content);

        internal override double ArrangeChildren()
        {
            if (Content == null || !Content.IsVisible) return Padding.Top + Padding.Bottom;
            Content.Arrange(Padding.Left, Padding.Top, Width - Padding.Left - Padding.Right);
            return Content.Height + Padding.Top + Padding.Bottom;
        }
    }

    [ContentProperty("Content")]
    public class ScrollView : ContentView
    {
        public ScrollOrientation Orientation { get => Get<ScrollOrientation>(); set => Set(value); }
    }

    public sealed class Constraint
    {
        Func<RelativeLayout, double> _compute;
        internal double Compute(RelativeLayout layout) => _compute(layout);

        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint { _compute = measure };

        public static Constraint RelativeToView(View view, Func<RelativeLayout, View, double> measure) =>
            new Constraint { _compute = layout => measure(layout, view) };
    }

    public class RelativeLayout : Layout<View>
    {
        readonly Dictionary<View, Constraint[]> _constraints = new Dictionary<View, Constraint[]>();

        public new RelativeChildren Children => (RelativeChildren)base.Children;
        internal override ElementCollection<View> NewChildren() => new RelativeChildren(this);

        public class RelativeChildren : ElementCollection<View>
        {
            readonly RelativeLayout _layout;
            internal RelativeChildren(RelativeLayout layout) : base(layout) { _layout = layout; }

            public void Add(View view, Constraint xConstraint = null, Constraint yConstraint = null,
                Constraint widthConstraint = null, Constraint heightConstraint = null)
            {
                _layout._constraints[view] = new[] { xConstraint, yConstraint, widthConstraint, heightConstraint };
                base.Add(view);
            }
        }

        internal override double ArrangeChildren()
        {
            double bottom = 0;
            foreach (var c in Visible(base.Children.ToList()))
            {
                _constraints.TryGetValue(c, out var k);
                double At(int i, double def) => k?[i] != null ? k[i].Compute(this) : def;
                c.Arrange(At(0, 0), At(1, 0), At(2, Width));
                if (k?[3] != null) c.SetHeight(k[3].Compute(this));
                bottom = Math.Max(bottom, c.Y + c.Height);
            }
            return bottom;
        }
    }
}
