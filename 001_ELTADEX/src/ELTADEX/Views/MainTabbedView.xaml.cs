/*
 * A ReactiveUI tabbed page typed to MainTabbedViewViewModel, whose layout is declared in its XAML
 * markup.
 */
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedView :
        ReactiveTabbedPage<MainTabbedViewViewModel>
    {
        public MainTabbedView()
        {
            // Builds the XAML-declared children; named elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
