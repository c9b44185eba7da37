/*
 * Collects a meeting's description, date and time through two-way bindings to its view model, then
 * hands them to the contact-picking step of the wizard. The add-contacts click may ask once for
 * calendar permission and records in the UserAccount cache that it asked. It then copies the bound
 * values into the shared MeetingInvitation and pushes the next page. Users with several pins see
 * the active conference room, taken from the cache, and can open a pin picker; the label is read
 * again each time the page appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Akavache;
using ReactiveUI;
using ELTADEX.Concrete;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeetingWizardDateTimeAndDescriptionView : ContentPage, IViewFor<MeetingWizardDateTimeAndDescriptionViewModel>, IActivatableView
    {
        /// <summary>
        /// Requires the running Application to be App; otherwise the as-cast gives null and reading
        /// AppStatus throws when the page is created.
        /// </summary>
        private AppStatus appStatus = (Application.Current as App).AppStatus;

        public MeetingWizardDateTimeAndDescriptionView(MeetingInvitation meetingInvitation)
        {
            InitializeComponent();

            ViewModel = new MeetingWizardDateTimeAndDescriptionViewModel();

            // Because these bindings are two-way, the view model always holds what the user last
            // entered, which is what the click handler copies into the invitation.
            this.Bind(ViewModel, model => model.MeetingDescription, page => page.MeetingDescriptionEntry.Text);
            this.Bind(ViewModel, model => model.MeetingDate, page => page.MeetingDatePicker.Date);
            this.Bind(ViewModel, model => model.MeetingTime, page => page.MeetingTimePicker.Time);

            // Mirrors the stored permission flag into the reactive property when the page is
            // built.
            BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey)
                .Subscribe(
                    settings => 
                    {
                        HasRequestedGrantedCalendarPermissionIfRequired = settings.HasRequestedGrantedCalendarPermission;
                    }
                );

            // ObserveOn moves each click onto the main thread, so the alert, the permission
            // request and the navigation start from the UI thread.
            Observable.FromEventPattern(e => MeetingWizardAddContactsButton.Clicked += e, e => MeetingWizardAddContactsButton.Clicked -= e)
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Subscribe
                (
                    async _ =>
                    {
                        var settings = await BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey);

                        var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);

                        // The prompt appears only if it was never shown and permission is not
                        // already granted; for example, on a first visit with status Denied the
                        // alert and the request run, and on a later visit they are skipped because
                        // the flag was saved below.
                        if(settings.HasRequestedGrantedCalendarPermission == false && status != PermissionStatus.Granted)
                        {                                
                            await DisplayAlert("Add Conferences to Calendar?", "You can grant us permissions so we can add your Conferences to your calendar. If you don't wish to enable this now you can enable it later from your phones settings", "OK");
                            
                            await CrossPermissions.Current.RequestPermissionsAsync(Permission.Calendar);
                        }

                        HasRequestedGrantedCalendarPermissionIfRequired = true;

                        // Saved as true whatever the user answered, so the alert is shown at most
                        // once while these settings remain stored.
                        settings.HasRequestedGrantedCalendarPermission = true;

                        await BlobCache.UserAccount.InsertObject(Constants.UserSettingsKey, settings);

                        // Populate the MeetingInvitation model with the settings set on this page.
                        meetingInvitation.MeetingDescription = ViewModel.MeetingDescription;
                        meetingInvitation.MeetingDate = ViewModel.MeetingDate;
                        meetingInvitation.MeetingTime = ViewModel.MeetingTime;

                        // The next page is constructed on a worker thread and only pushed on the
                        // main thread.
                        MeetingWizardChooseContactsView meetingWizardChooseContactsView = await Task.Run(() => new MeetingWizardChooseContactsView(meetingInvitation));

                        await Navigation.PushAsync(meetingWizardChooseContactsView);

                        appStatus.CanCreateCalendar = true;

                        MoveToNextScreenRequired = false;
                    }
                );

            Observable.FromEventPattern(e => ConferenceRoomSwitchButton.Clicked += e, e => ConferenceRoomSwitchButton.Clicked -= e)
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Subscribe
                (
                    async _ =>
                    {
                        // GetAllObjects is waited on synchronously here, which blocks the worker
                        // thread rather than the UI thread.
                        var selectPinView = await Task.Run(() =>
                        {
                            var favPins = new List<string>();

                            // Any failure while reading favourites leaves the list empty, so the
                            // picker still opens with all the user's pins.
                            try
                            {
                                favPins = BlobCache.UserAccount.GetAllObjects<FavouritePin>().Wait().Select(fp => fp.UserPin).ToList();
                            }
                            catch (Exception)
                            {
                            }

                            return new SelectPinView(appStatus.UserPins.ToList(), favPins);
                        });
                        
                        await Navigation.PushAsync(selectPinView); 
                    }
                );

            BlobCache.UserAccount.GetObject<ActivePin>(Constants.ActiveConferenceKey)
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Subscribe
                (
                    pin => ConferenceRoomDescriptionLabel.Text = "Your Selected Conference Room is " + pin.UserPin
                );

            // The conference-room header, switch and label are shown only for users who have more
            // than one pin.
            ConferenceRoomHeaderLabel.IsVisible = appStatus.HasMultiplePins;
            ConferenceRoomSwitchButton.IsVisible = appStatus.HasMultiplePins;
            ConferenceRoomDescriptionLabel.IsVisible = appStatus.HasMultiplePins;

            // Past days cannot be picked; today stays selectable.
            MeetingDatePicker.MinimumDate = DateTime.Today;
        }

        [ReactiveUI.Fody.Helpers.Reactive]
        bool MoveToNextScreenRequired { get; set; }

        [ReactiveUI.Fody.Helpers.Reactive]
        bool HasRequestedGrantedCalendarPermissionIfRequired { get; set; }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // Assigning a value of any other type throws InvalidCastException.
            set => ViewModel = (MeetingWizardDateTimeAndDescriptionViewModel)value;
        }

        public MeetingWizardDateTimeAndDescriptionViewModel ViewModel { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Update the Conference info when coming back from a Pin switch
            BlobCache.UserAccount.GetObject<ActivePin>(Constants.ActiveConferenceKey)
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Subscribe
                (
                    pin => ConferenceRoomDescriptionLabel.Text = "Your Selected Conference Room is " + pin.UserPin
                );
        }
    }
}
