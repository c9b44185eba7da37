/*
 * Settings page that connects a SettingsViewModel to its controls through ReactiveUI bindings and
 * answers the view model's interactions with dialogs. The constructor creates the view model,
 * binds the phone number both ways, binds the buttons to commands, and registers handlers that
 * show a PIN prompt and a logout confirmation. It also watches command results: a true logout
 * result swaps the app's main page for the login page, and a failed PIN validation response shows
 * an error alert.
 */
using ReactiveUI.XamForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;
using System.Reactive.Linq;
using Acr.UserDialogs;
using System.Net.Http;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage, IViewFor<SettingsViewModel>
    {
        public SettingsView()
        {
            InitializeComponent();

            // The view model must exist before the calls below, because each of them reads
            // ViewModel directly.
            ViewModel = new SettingsViewModel();

            var userDialogs = UserDialogs.Instance;

            this.Bind(ViewModel, model => model.PrescreeningPhoneNumber, view => view.PrescreeningNumber.Text);
        
            this.BindCommand(ViewModel, model => model.LinkAccountRequest, page => page.LinkAccountButton);
        
            this.BindCommand(ViewModel, model => model.RequestLogout, page => page.LogoutButton);

            ViewModel.RequestPinCodeInteraction.RegisterHandler(async (interaction) =>
            {
                var promptConfig = new PromptConfig()
                {
                    InputType = InputType.Number,
                    Title = "Enter Code",
                    Message = $"Please enter the code sent to {interaction.Input}. If you cannot find your code please also check your Spam folder",
                    Placeholder = "Enter Six Digit PIN here"
                };

                var result = await userDialogs.PromptAsync(promptConfig);

                // The typed text is handed back to the view model as the interaction's answer.
                interaction.SetOutput(result.Text);
            });

            ViewModel.ConfirmLogoutInteraction.RegisterHandler(async (request) =>
            {
                var result = await userDialogs.ConfirmAsync(
                    "This will return you to the login screen again", 
                    "Are you sure?");

                // True means the user confirmed, which lets the view model go ahead with logout.
                request.SetOutput(result);
            });

            // Only a true logout result navigates. The login page is built inside Task.Run and
            // then set as the main page.
            ViewModel.RequestLogout
                     .Where(logout => logout == true)
                     .Subscribe(async (_) =>
                                {
                                    var loginPage = await Task.Run(() => new LoginPageView());

                                    Application.Current.MainPage = loginPage;
                                });

            // Throttle waits until the number has stayed unchanged for one second, so a pause
            // after typing dismisses the keyboard. ObserveOn returns to the UI thread before the
            // entry is unfocused.
            this.WhenAnyValue(x => x.ViewModel.PrescreeningPhoneNumber)
                .Where(num => num != null)
                .Throttle(TimeSpan.FromSeconds(1))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                           {
                                PrescreeningNumber.Unfocus();
                           });

            this.OneWayBind(ViewModel, model => model.LinkInstructionText, view => view.LinkAccountInstruction.Text);

            // Only non-success HTTP responses reach the alert.
            ViewModel.ValidateCustomersPinCodeWithApi
                     .Where(httpStatus => !httpStatus.IsSuccessStatusCode)
                     .ObserveOn(RxApp.MainThreadScheduler)
                     .Subscribe(async (HttpResponseMessage message) =>
                                {
                                    await DisplayAlert("Error", "That pin code was not accepted. Please check and try again", "OK");
                                });
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // Assigning any object other than a SettingsViewModel throws InvalidCastException.
            set => ViewModel = (SettingsViewModel)value;
        }

        public SettingsViewModel ViewModel { get; set; }
    }
}
