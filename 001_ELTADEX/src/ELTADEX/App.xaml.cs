/*
 * Sets up the app at start: registers the API client as a lazy Splat singleton, runs the
 * RefreshPins command without observing its result, then picks the first page from stored user
 * settings.
 */
using System;
using System.Reactive.Linq;
using Akavache;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using ELTADEX.Views;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELTADEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public AppStatus AppStatus { get; }

        public App()
        {
            InitializeComponent();

            Locator.CurrentMutable.RegisterLazySingleton<IEltadexApiClient>(() => new EltadexApiClient());

            AppStatus = new AppStatus();
            AppStatus.RefreshPins.Execute().Subscribe();

            // An error while reading counts as no settings, which shows the login page; Wait
            // blocks startup until the read finishes.
            var hasUserSettings = Utils.GetUserSettings()
                .Select(settings => settings != null)
                .Catch(Observable.Return(false))
                .Wait();

            MainPage = hasUserSettings ? (Page)new MainTabbedView() : new LoginPageView();
        }
    }
}
