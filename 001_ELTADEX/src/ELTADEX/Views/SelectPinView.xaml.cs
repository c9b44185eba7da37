/*
 * Lists conference pins with favourites first and makes the tapped pin the active conference. The
 * constructor wraps each pin in a PinViewModel, marked pinned when its UserPin appears in the
 * favourites list, and binds the sorted view to the list. On selection it reads the full
 * ConferencePin from the cache, stores it as an ActivePin under the active conference key, then
 * pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Akavache;
using ELTADEX.Concrete;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPinView : ContentPage, IViewFor<SelectPinViewModel>, IActivatableView
    {
        public SelectPinView(IList<ConferencePin> allPins, List<string> favouritePins)
        {
            InitializeComponent();

            ViewModel = new SelectPinViewModel();
            // Deferred query; the wrappers are only built when AddRange enumerates it.
            var pinViewModels = allPins.Select(pin => new PinViewModel
            {
                IsPinPinned = favouritePins.Contains(pin.UserPin),
                LastUsed = pin.LastUsed,
                UserPin = pin.UserPin
            });

            ViewModel.PinViewModels.AddRange(pinViewModels);

            this.OneWayBind(ViewModel, model => model.PinsNumbersSortedList, page => page.PinsListView.ItemsSource);

            var selectedItemChanged = Observable.FromEventPattern<SelectedItemChangedEventArgs>(h => PinsListView.ItemSelected += h,
                                                                                                h => PinsListView.ItemSelected -= h);

            selectedItemChanged.Subscribe(selectedItemEventArgs =>
            {
                var selectedItem = (PinViewModel)selectedItemEventArgs.EventArgs.SelectedItem;

                // This entry is keyed by the bare UserPin, unlike the "fav_"-prefixed favourite
                // entries.
                BlobCache.UserAccount.GetObject<ConferencePin>(selectedItem.UserPin).Subscribe(newActivePin =>
                {
                    BlobCache.UserAccount.InsertObject(Constants.ActiveConferenceKey, new ActivePin
                    {
                        UserPin = newActivePin.UserPin,
                        AdminPin = newActivePin.AdminPin,
                        Record = newActivePin.Recording,
                    }).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => Navigation.PopAsync());
                });
            });
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (SelectPinViewModel)value;
        }

        public SelectPinViewModel ViewModel { get; set; }
    }
}
