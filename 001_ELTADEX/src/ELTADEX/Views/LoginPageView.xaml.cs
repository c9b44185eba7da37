/*
 * Login screen that binds name and email entries to its view model, runs the conference-creation
 * command from a button, and replaces the application's main page once a PIN is generated. The
 * tabbed page is built on a background task at construction and awaited when generation succeeds.
 * While the page is active it alerts on lost connectivity, and command failures show an alert
 * whose wording depends on whether the device is connected.
 */
using ELTADEX.Concrete;
using ELTADEX.Shared.ViewModels;
using Plugin.Connectivity;
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPageView : ContentPage, IViewFor<LoginPageViewModel>, IActivatableView
    {
        /// <summary>
        /// Reads the shared status object from the running application at construction; the cast
        /// assumes Application.Current is an App.
        /// </summary>
        public AppStatus AppStatus { get; set; } = (App.Current as App).AppStatus;

        public LoginPageView()
        {
            InitializeComponent();

            // The subscription lives only while the page is active, so no-connection alerts stop
            // once the page is deactivated.
            this.WhenActivated(disposables =>
                AppStatus.NoConnectionStream
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                    async _ =>
                        await DisplayAlert(
                            "No Internet",
                            "You currently have no internet connection. You will be unable to generate new conference rooms," +
                                " or download recordings",
                            "OK"))
                .DisposeWith(disposables));
            // Preload the MainTabbedView asynchronously 
            // so it's ready to show once
            // the PIN has been generated
            Task<MainTabbedView> mainTabbedView = Task.Run(() => new MainTabbedView());
            
            // ViewModel must be assigned before the Bind and BindCommand calls below, which read
            // it.
            ViewModel = new LoginPageViewModel();

            this.Bind(
                ViewModel,
                model => model.FullName,
                view => view.NameEntry.Text);

            this.Bind(
                ViewModel,
                model => model.EmailAddress,
                view => view.EmailEntry.Text);

            // Spinner and label always change together, on the UI thread.
            this.WhenAnyValue(view => view.ViewModel.IsGeneratingPin)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isGeneratingPin =>
                {
                    ConferenceCreationActivityIndicator.IsRunning = isGeneratingPin;
                    generatingPinLabel.IsVisible = isGeneratingPin;
                });

            // Where drops false values, so only true replaces MainPage; awaiting the preloaded
            // task returns at once if construction has already finished.
            this.WhenAnyValue(view => view.ViewModel.PinGeneratedSuccess)
                .Where(success => success)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                    Application.Current.MainPage = await mainTabbedView);

            this.BindCommand(ViewModel,
                model => model.CreateConference,
                view => view.CreateConferenceButton);
            // Failures of the command arrive here through ThrownExceptions and are handled by this
            // subscription.
            ViewModel.CreateConference
                .ThrownExceptions.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                    {
                        // Connectivity is checked when the error arrives, to pick which message to
                        // show.
                        if(CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(
                            "Error",
                            "There has been a problem generating your Conference room." +
                                " If problem persists please contact support on 01632 960000",
                            "OK");
                        }
                        else
                        {
                            await DisplayAlert(
                            "Error",
                            "There has been a problem generating your Conference room." +
                                " Please ensure you have a connection to the internet and try again",
                             "OK");
                        }
                       
                    });
        }

        /// <summary>
        /// Explicit non-generic member; the setter casts, so a value of any other type throws
        /// InvalidCastException.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (LoginPageViewModel)value;
        }

        public LoginPageViewModel ViewModel { get; set; }
    }
}
