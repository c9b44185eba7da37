using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELTADEX
{
    /// <summary>
    /// The platform's named font size, usable from XAML as {eltadex:FontSize Source=Medium} or {eltadex:FontSize Medium}.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class FontSizeExtension : IMarkupExtension
    {
        public NamedSize Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) => Device.GetNamedSize(Source, typeof(Label));
    }
}
