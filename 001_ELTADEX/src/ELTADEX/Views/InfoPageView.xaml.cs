/*
 * Info page that fills three labels with phone numbers from Constants once InitializeComponent has
 * created them: conference mobile, landline and calling from abroad.
 */
using ELTADEX.Concrete;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPageView : ContentPage
    {
        public InfoPageView()
        {
            InitializeComponent();

            MobileNumberLabel.Text = Constants.ConferenceMobilePhoneNumber;
            LandlineNumberLabel.Text = Constants.CallFromLandlinePhoneNumber;
            AbroadNumberLabel.Text = Constants.CallFromAbroadPhoneNumber;
        }
    }
}
