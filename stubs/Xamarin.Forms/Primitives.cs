// Stand-in for Xamarin.Forms (not served here): value types, enums and event arguments the app and its XAML use.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color
    {
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color LightGray = FromHex("#D3D3D3");

        // #RGB, #RRGGBB or #AARRGGBB
        internal static Color FromHex(string hex)
        {
            // Only three, six and eight digits are expanded. A four-digit #ARGB value is parsed as
            // plain hex with alpha 1, whereas Xamarin.Forms expands it.
            hex = hex.TrimStart('#');
            if (hex.Length == 3) hex = string.Concat(hex[0], hex[0], hex[1], hex[1], hex[2], hex[2]);
            var v = uint.Parse(hex, NumberStyles.HexNumber);
            double C(int shift) => ((v >> shift) & 0xFF) / 255.0;
            return new Color(C(16), C(8), C(0), hex.Length == 8 ? C(24) : 1);
        }
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public struct LayoutOptions
    {
        readonly string _name;
        LayoutOptions(string name) { _name = name; }
        public static readonly LayoutOptions Center = new LayoutOptions("Center");
        public static readonly LayoutOptions End = new LayoutOptions("End");
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions("CenterAndExpand");
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions("EndAndExpand");
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions("StartAndExpand");
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions("FillAndExpand");
        /// <summary>
        /// A default LayoutOptions (no name) counts as filling, matching the Fill default of
        /// Xamarin.Forms views; there are no Start or Fill members here.
        /// </summary>
        internal bool Fills => _name == null || _name.StartsWith("Fill");
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public enum TextAlignment { Start, Center, End }

    public enum StackOrientation { Vertical, Horizontal }

    public enum ScrollOrientation { Vertical, Horizontal }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public class Keyboard
    {
        Keyboard() { }
        public static Keyboard Text { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
        public static Keyboard Telephone { get; } = new Keyboard();
    }

    public abstract class ImageSource : Element
    {
        /// <summary>
        /// Every string becomes a FileImageSource, even a web address. Xamarin.Forms makes a
        /// UriImageSource for an absolute non-file URI.
        /// </summary>
        public static implicit operator ImageSource(string file) => file == null ? null : new FileImageSource { File = file };
    }

    public class FileImageSource : ImageSource
    {
        public string File { get => Get<string>(); set => Set(value); }
        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public override string ToString() => File;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }
}
