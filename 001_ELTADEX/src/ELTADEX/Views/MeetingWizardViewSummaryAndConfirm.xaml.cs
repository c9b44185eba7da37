/*
 * Builds the last meeting-wizard page, which shows a summary of one meeting invitation and sends
 * its invites. The constructor fills the summary from the invitation and adds one contact control
 * per attendee. The invite button opens a PIN detail page once SMS has been published, and
 * otherwise runs the view model's SMS command. While the API publish command runs, a progress
 * dialog is shown; that dialog is created in OnAppearing, so the page must have appeared before
 * publishing starts. A successful publish response leads to the finished page, and a published
 * meeting marks the invitation as sent.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ELTADEX.Concrete;
using Plugin.DeviceInfo;
using ELTADEX.Views.Controls;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeetingWizardViewSummaryAndConfirm : ContentPage, IViewFor<MeetingWizardViewSummaryAndConfirmViewModel>, IActivatableView
    {
        public App App { get; } = Application.Current as App;

        private readonly IUserDialogs _dialogs = UserDialogs.Instance;
        /// <summary>
        /// This is created in OnAppearing rather than the constructor, and the IsExecuting handlers
        /// below read it when they fire.
        /// </summary>
        private IProgressDialog _progressDialog;

        /// <inheritdoc />
        public MeetingWizardViewSummaryAndConfirm()
        {
            // Only the XAML is loaded here, so ViewModel stays null and no subscriptions are
            // attached.
            this.InitializeComponent();
        }

        /// <inheritdoc />
        public MeetingWizardViewSummaryAndConfirm(MeetingInvitation meetingInvitation)
        {
            this.InitializeComponent();

            this.ViewModel = new MeetingWizardViewSummaryAndConfirmViewModel
            {
                MeetingInvitation = meetingInvitation
            };

            // The handler sets Unit.Default as the output after the alert closes, so the view
            // model's call on the interaction can continue.
            ViewModel.NotifyUserOfSmsFailure.RegisterHandler(async context =>
            {
                await this.DisplayAlert("SMS Failed", "We were unable to send your SMS invites. As a result any email invites will not have been dispatched either.", "OK");
                context.SetOutput(Unit.Default);
            });

            ConferenceDateAndTimeDescription.Text = this.ViewModel.GetMeetingDetailsDescription(meetingInvitation);

            ///
            /// customer contact summary
            /// 
            foreach (var attendee in meetingInvitation.MeetingAttendees)
            {
                var customerContactControl = new CustomerContactControl(true);
                customerContactControl.SetContactDestinationText(attendee);
                this.CustomerContacts.Children.Add(customerContactControl);
            }
            ///
            /// invite button handler
            /// 
            Observable.FromEventPattern(e => this.InviteButton.Clicked += e, e => this.InviteButton.Clicked -= e)
                .Where(_ => this.ViewModel.HasPublishedSms)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    var nav = this.Navigation;
                    // The page is constructed through Task.Run, then pushed onto the navigation
                    // captured before the await.
                    var pinDetailView = await Task.Run(() => new PinDetailView());
                    await nav.PushAsync(pinDetailView);
                });

            // This is a second subscription to the same Clicked event, with the opposite filter.
            // Each click takes the route that matches HasPublishedSms at that moment: before
            // publishing it runs SendSmsInvites, afterwards it opens the PIN page.
            Observable.FromEventPattern(e => this.InviteButton.Clicked += e, e => this.InviteButton.Clicked -= e)
                .Where(_ => !this.ViewModel.HasPublishedSms)
                .Select(_ => Unit.Default)
                .InvokeCommand(ViewModel.SendSmsInvites);

            ///
            /// handle publishing
            /// 
            this.WhenAnyValue(page => page.ViewModel.MeetingPublished)
                .Where(published => published)
                .Subscribe(_ =>
                {
                    // WhenAnyValue also emits the current value when it subscribes, so an
                    // already-published meeting triggers this at once. False values are filtered
                    // out.
                    meetingInvitation.InvitesSent = true;
                    this.App.AppStatus.NewConferenceListDataAvailable = true;
                });

            // The model name is lower-cased, so the check ignores case but needs the whole model
            // string to equal "ipad".
            if (CrossDeviceInfo.Current.Model.ToLower() == "ipad")
            {
                //small additional alterations needed for ipad
                SubtitleHeader.IsVisible = false;
                ConferenceDateAndTimeContentView.Margin = new Thickness(0, 0, 0, 0);

                GoBackInstruction.IsVisible = false;
                ConferenceNameContentView.IsVisible = false;
                ConferenceNameLabel.IsVisible = false;
            }

            ViewModel.PublishMeetingToApi.IsExecuting
                .Where(isExecuting => isExecuting)
                .Subscribe(_ =>
                {
                    Utils.ShowWithTitle(_progressDialog, "Completing Invites...");
                });

            // IsExecuting starts by emitting false, and Skip(1) drops that value. As a result Hide
            // runs only after an execution has ended.
            ViewModel.PublishMeetingToApi.IsExecuting
                .Where(isExecuting => !isExecuting)
                .Skip(1)
                .Subscribe(_ => _progressDialog.Hide());

            // Only responses with a success status code are handled here. Other responses show no
            // alert and do not navigate.
            ViewModel.PublishMeetingToApi
                .Where(response => response.IsSuccessStatusCode)
                .Subscribe(async _ =>
                {
                    await DisplayAlert("Success!", "Your Conference participants have been notified.", "OK");
                    await this.Navigation.PushAsync(new MeetingWizardInviteConfirmationFinishedView(meetingInvitation));
                });

            if (meetingInvitation.MeetingDescription.IsNotNullOrEmpty())
            {
                ConferenceNameLabel.Text = meetingInvitation.MeetingDescription;
            }
            else
            {
                ConferenceNameLabel.Text = "No Name";
            }

            // On pages 568 units tall or less, the instruction and subtitle are hidden to save
            // space, the same elements the iPad branch hides.
            if (Application.Current.MainPage.Height <= 568)
            {
                GoBackInstruction.IsVisible = false;
                SubtitleHeader.IsVisible = false;
            }
        }

        /// <inheritdoc />
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The dialog is built once per page and reused on later appearances. Auto-show is off,
            // so it appears only when the publish command starts.
            if (_progressDialog == null)
            {
                var progressConfig = new ProgressDialogConfig
                {
                    IsDeterministic = false
                };
                progressConfig.SetAutoShow(false);
                _progressDialog = _dialogs.Progress(progressConfig);
            }
        }

        /// <inheritdoc />
        object IViewFor.ViewModel
        {
            get => ViewModel;
            // The setter casts, so assigning any other type throws an InvalidCastException.
            set => ViewModel = (MeetingWizardViewSummaryAndConfirmViewModel)value;
        }

        /// <inheritdoc />
        public MeetingWizardViewSummaryAndConfirmViewModel ViewModel { get; set; }
    }
}
