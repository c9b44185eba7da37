/*
 * Shows a list of meetings, grouped into scheduled and not scheduled, driven by a view model that
 * is built from the page's Appearing events. The constructor sets up bindings and registers
 * action-sheet handlers that answer the view model's interactions. It also subscribes to
 * view-model outputs: picking reschedule pushes a new date/time page, and a playback path launches
 * an external audio player. Cells whose meeting has a recording get a Delete action that calls the
 * API and then reloads every meeting.
 */
using System;
using System.Reactive;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Threading.Tasks;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using Plugin.Messaging;
using Plugin.Share;
using ReactiveUI;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Acr.UserDialogs;
using Akavache;
using ReactiveUI.XamForms;
using Plugin.Calendars.Abstractions;
using Plugin.DeviceInfo;
using Plugin.Permissions.Abstractions;
using Plugin.Share.Abstractions;
using System.Net.Http;
using Splat;
using Constants = ELTADEX.Concrete.Constants;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConferenceList : IViewFor<ConferenceListViewViewModel>
    {
        public App App { get; } = Application.Current as App;

        public ConferenceList()
        {
            InitializeComponent();
            var userDialogs = UserDialogs.Instance;
            // Each Appearing event becomes a Unit, so the view model can react every time the page
            // is shown.
            var appearingStream = Observable.FromEventPattern(h => Appearing += h, h => Appearing -= h).Select(_ => Unit.Default);
            ViewModel = new ConferenceListViewViewModel(appearingStream);
            this.OneWayBind(ViewModel, model => model.ConferencesGroupedByScheduledAndNotScheduled, page => page.ConferenceListView.ItemsSource);

            ViewModel.RequestConferenceMeetingInteraction.RegisterHandler(async interaction =>
            {
                // Title, cancel, destructive, no cancellation token, then one extra button; the
                // tapped button's text becomes the interaction's output.
                var result = await userDialogs.ActionSheetAsync("Scheduled Conference", "Leave Unchanged", "Cancel Conference", null, "Reschedule Conference");
                interaction.SetOutput(result);
            });
  
            
            ViewModel.RequestConferenceRecordingActionInteraction.RegisterHandler(async interaction =>
            {
                var result = await userDialogs.ActionSheetAsync("Conference Recording", "Cancel", null, null, "Download and Play");
                interaction.SetOutput(result);
            });

            // Two-way binding, so tapping a row sets SelectedMeeting, and setting it to null in
            // code also clears the list's selection.
            this.Bind(ViewModel, model => model.SelectedMeeting, page => page.ConferenceListView.SelectedItem);

            // The filter matches the exact button text from the meeting action sheet, so both
            // strings must stay identical.
            ViewModel.RequestMeetingRescheduleAction
                .Where(action => action == "Reschedule Conference")
                .Select(_ => Unit.Default)
                .Subscribe(async _ =>
                {
                    var meetingRescheduleNewDateTimeView = await Task.Run(() => new MeetingRescheduleNewDateTimeView(ViewModel.SelectedMeeting));
                    await Navigation.PushAsync(meetingRescheduleNewDateTimeView);
                    // Clearing the selection lets the same meeting be tapped again later.
                    ViewModel.SelectedMeeting = null;
                });

            this.WhenAnyValue(page => page.ViewModel.FileForPlaybackFilePath)
                .Where(file => file != null)
                .Subscribe(mp3FileToPlay =>
                {
                    DependencyService.Get<ILaunchExternalAudioPlayerService>().LaunchExternalAudioPlayer(mp3FileToPlay);
                    // Resetting to null lets the same path trigger playback again, and the null
                    // filter above skips this reset.
                    ViewModel.FileForPlaybackFilePath = null;
                    
                });

            this.WhenActivated(disposable =>
            {
            });
        }

       

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ConferenceListViewViewModel)value;
        }

        public ConferenceListViewViewModel ViewModel { get; set; }



        /// <summary>
        /// Context actions are cleared before anything else, so a cell bound to a different meeting
        /// keeps no earlier Delete item.
        /// </summary>
        void BindableObject_OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
            var cell = sender as ViewCell;
            if (cell == null)
            {
                return;
            }

            var meeting = cell.BindingContext as Meeting;
            cell.ContextActions.Clear();
            // Only meetings with a non-empty RecordPath get a Delete action.
            if (meeting == null || string.IsNullOrEmpty(meeting.RecordPath))
            {
                return;
            }

            

            var deleteContextActionMenuItem = new MenuItem {Text = "Delete"};

            deleteContextActionMenuItem.Clicked += async (o, args) =>
            {
                // The meeting comes from the menu item's BindingContext when it is clicked;
                // RecordingDate.Value throws if that date is null.
                var meetingToDelete = (Meeting)((MenuItem)o).BindingContext;
                var eltadexApiClient = Locator.Current.GetService<IEltadexApiClient>();
                var userSettings = await BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey);
                await eltadexApiClient.DeleteRecording(meetingToDelete.RecordingDate.Value, meetingToDelete.AdminPin, userSettings.EmailAddress);
                // Reloading from the API refreshes the list after the delete.
                await ViewModel.FetchAllMeetingsFromApi.Execute();
            };

            cell.ContextActions.Add(deleteContextActionMenuItem);
        }
    }
}
