/*
 * Shows the user's active conference PIN and connects the page's buttons, labels and recording
 * checkbox to a PinDetailViewModel through ReactiveUI bindings. The constructor creates the view
 * model, places a PIN label with a ">" button beside it, registers dialog handlers for the view
 * model's interactions, and pushes follow-up pages for choosing a PIN and for the meeting wizard.
 * Each time the page appears, it sends the push-notification token, refreshes the stored
 * conference pins from the server, rewrites them in the Akavache UserAccount cache, and then
 * reloads the active PIN. The recording checkbox sends each change to the server and switches
 * itself back when the update fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using ELTADEX.Shared.DTOs;
using Plugin.DeviceInfo;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Akavache;
using System.Reactive.Linq;
using System.Reactive;
using Plugin.Calendars;
using Plugin.Messaging;
using Plugin.Calendars.Abstractions;
using Acr.UserDialogs;

namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinDetailView : ContentPage, IViewFor<PinDetailViewModel>, IActivatableView
    {
        /// <summary>
        /// The constructor reads AppStatus through this property, so the page relies on
        /// Application.Current being an App.
        /// </summary>
        public App App { get; } = Application.Current as App;
        /// <summary>
        /// Created in code rather than XAML and added to PinNumberRelativeLayout in the
        /// constructor.
        /// </summary>
        private Label PinNumberLabel { get; } = new Label();
        private Button ChangePinButton { get; } = new Button();

        /// <summary>
        /// Set just before the failure path flips RecordingEnabled back, so the CheckedChanged
        /// event raised by that flip returns early instead of calling the server again.
        /// </summary>
        private bool mSystemCheckedChanged;

        public PinDetailView()
        {
            InitializeComponent();

            // Each signal on NoConnectionStream shows an alert, moved onto the main thread because
            // DisplayAlert touches the UI.
            App.AppStatus.NoConnectionStream
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
            {
                    await DisplayAlert("No Internet",
                    "You currently have no internet connection. You will be unable to generate new conference rooms, or download recordings", "OK");
            });

            // A true result switches the page to the smaller fonts and compact button heights set
            // below.
            var isiPad = CrossDeviceInfo.Current.Model.ToLower() == "ipad";

            var userDialogs = UserDialogs.Instance;

            // Must be assigned before the Bind and BindCommand calls further down, which read
            // ViewModel.
            ViewModel = new PinDetailViewModel(App.AppStatus);

            // RefreshActivePin completes asynchronously, so the label may show its text only after
            // the bindings below are in place.
            RefreshActivePin();
            ViewModel.MeetingInvitation = new Concrete.MeetingInvitation();

            ChangePinButton.Text = ">";
            ChangePinButton.BackgroundColor = Color.Transparent;
            ChangePinButton.FontFamily = Application.Current.Resources["FontFamilyBold"] as string;
            ChangePinButton.FontAttributes = FontAttributes.Bold;
            ChangePinButton.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

            // The PIN is drawn at twice the Large named size, or twice Micro on an iPad.
            PinNumberLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) * 2;

            if (isiPad)
            {
                ChangePinButton.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                PinNumberLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) * 2;

                MiddleGridRow.Spacing = 0;

                GenerateNewPinButton.HeightRequest = 35;
                GenerateNewPinButton.FontSize = 10;

                PhoneNumberButton.HeightRequest = 35;
                MeetingWizardButton.HeightRequest = 35;

                ButtonSpacer.IsVisible = false;
                ButtonSpacer.HeightRequest = 0;
            }

            // Centres the label horizontally. For example, a parent 300 wide and a label 100 wide
            // give x = 150 - 50 = 100. The label's Width is read only at layout time, so
            // UpdateConstraintsBasedOnWidth forces a new layout when it changes.
            PinNumberRelativeLayout.Children.Add(PinNumberLabel,
                Constraint.RelativeToParent(parent => ((parent.Width / 2) - (PinNumberLabel.Width / 2))));

            // The button sits 5 units right of the label's right edge and matches its height. For
            // example, a label at x 100 that is 100 wide puts the button at x 205.
            PinNumberRelativeLayout.Children.Add(ChangePinButton, 
                Constraint.RelativeToView(PinNumberLabel, (layout, view) => PinNumberLabel.X + PinNumberLabel.Width + 5), 
                yConstraint: null,
                widthConstraint: null,
                heightConstraint: Constraint.RelativeToView(PinNumberLabel, (layout, view) => view.Height));

            // Keeps the centring and the button position correct when a new PIN changes the
            // label's width.
            PinDetailView.UpdateConstraintsBasedOnWidth(PinNumberRelativeLayout, PinNumberLabel);

            this.BindCommand(ViewModel, model => model.GeneratePin, view => view.GenerateNewPinButton);

            this.BindCommand(ViewModel, model => model.GetPrescreeningPhoneNumber, view => view.PhoneNumberButton);

            this.BindCommand(ViewModel, model => model.ShareConferenceDetails, page => page.ShareConferenceDetailsButton);

            this.OneWayBind(ViewModel, model => model.UserPin, view => view.PinNumberLabel.Text);

            this.OneWayBind(ViewModel, model => model.ConferenceUseText, page => page.ConferenceUseDescriptionLabel.Text);

            this.Bind(ViewModel, model => model.Record, page => page.RecordingEnabled.IsChecked);

            // The ">" button is shown only while the app status reports more than one PIN.
            this.WhenAnyValue(view => view.App.AppStatus.HasMultiplePins)
                .BindTo(this, x => x.ChangePinButton.IsVisible);

            RecordingEnabled.CheckedChanged += async (sender, args) =>
            {
                if (mSystemCheckedChanged)
                {
                    mSystemCheckedChanged = false;
                    return;
                }

                // The new checkbox state is the value sent to the server.
                var update = args.Value;
                var updated = false;

                try
                {
                    // Any failure here, whether a cache read, the request or a non-success status,
                    // leaves updated false and triggers the revert below.
                    var activePin = await BlobCache.UserAccount.GetObject<ActivePin>(Constants.ActiveConferenceKey);
                    var userSettings = await BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey);

                    var apiClient = new EltadexApiClient();
                    var response = await apiClient.UpdateConferenceRecordingEnabled(activePin.AdminPin, userSettings.EmailAddress, update);
                    updated = response.IsSuccessStatusCode;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }

                if (!updated)
                {
                    // The flag is set before the assignment because assigning IsChecked raises
                    // CheckedChanged again.
                    mSystemCheckedChanged = true;
                    RecordingEnabled.IsChecked = !RecordingEnabled.IsChecked;
                }
            };

            // Wraps Clicked as an observable so that each click builds and pushes the PIN
            // selection page.
            Observable.FromEventPattern(
                    handler => ChangePinButton.Clicked += handler,
                    handler => ChangePinButton.Clicked -= handler)
                .Subscribe(async _ =>
            {
                // The blocking Wait on the cache query runs inside Task.Run, off the calling
                // thread. If the read fails, the favourites list stays empty.
                var selectPinsPage = await Task.Run(() =>
                {
                    var favouritePins = new List<string>();
                    try
                    {
                        favouritePins = BlobCache.UserAccount.GetAllObjects<FavouritePin>()
                        .Wait()
                        .Select(fp => fp.UserPin)
                        .ToList();
                    }
                    catch (Exception)
                    { }
                    // The selection page receives a list made from AppStatus.UserPins and the
                    // UserPin value of each stored favourite.
                    return new SelectPinView(App.AppStatus.UserPins.ToList(), favouritePins);
                });

                await Navigation.PushAsync(selectPinsPage);
            });

            // Asks for an optional phone number and hands whatever text the prompt returns back to
            // the view model as the interaction's output.
            ViewModel.PrescreeningPhoneNumber.RegisterHandler(async interaction =>
            {
                var promptConfig = new PromptConfig
                {
                    InputType = InputType.Phone,
                    Placeholder = "Phone Number (optional)",
                    Message = "Providing your mobile phone number will allow you to enter straight into your conference without needing to enter your pin each time.",
                    CancelText = "No thanks"
                };

                var promptResult = await userDialogs.PromptAsync(promptConfig);
                interaction.SetOutput(promptResult.Text);
            });

            this.BindCommand(ViewModel, vm => vm.FetchActiveConference, page => page.MeetingWizardButton);

            // Each execution of FetchActiveConference pushes the wizard's first page with the
            // current MeetingInvitation. The command's result value is ignored.
            ViewModel.FetchActiveConference.Subscribe(async _ =>
            {
                var newPage = await Task.Run(() =>
                {
                    return new MeetingWizardDateTimeAndDescriptionView(ViewModel.MeetingInvitation);
                });

                await Navigation.PushAsync(newPage);
            });

            // WhenAnyValue follows the property chain, so it also watches each replacement
            // invitation. Once invites are sent, a fresh invitation is installed so the next
            // wizard run starts empty.
            this.WhenAnyValue(page => page.ViewModel.MeetingInvitation.InvitesSent)
                .Where(invitesSent => invitesSent)
                .Subscribe(_ =>
                {
                    ViewModel.MeetingInvitation = new Concrete.MeetingInvitation();
                });

            // The interaction's input is the PIN shown in the alert. Unit is returned once the
            // user dismisses it.
            ViewModel.RemindUserOfPinNumberRequiredInteraction.RegisterHandler(async interaction =>
            {
               await userDialogs.AlertAsync(
                    $"You will be asked to enter the PIN Code {interaction.Input} before entering the Conference. You can enable prescreening on the settings tab to avoid this requirement in future",
                    "Remember your PIN", "OK");

                interaction.SetOutput(Unit.Default);
            });
        }

        /// <summary>
        /// Forces the layout to recompute its constraints whenever the view's Width changes. The
        /// handler is attached for the view's lifetime.
        /// </summary>
        public static void UpdateConstraintsBasedOnWidth(RelativeLayout layout, View view)
        {
            view.PropertyChanged += (sender, e) => {
                if (e.PropertyName == "Width")
                {
                    layout.ForceLayout();
                }
            };

        }


        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // Assigning anything other than a PinDetailViewModel throws InvalidCastException.
            set { ViewModel = (PinDetailViewModel)value; }
        }

        public PinDetailViewModel ViewModel { get; set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //  Avoid multiple Meeting Wizards being stacked on top of each other
            if (Navigation.NavigationStack.Count > 1)
            {
                // Only the bottom page is examined, and only when this page is not the only one on
                // the stack.
                var firstPage = Navigation.NavigationStack[0];
                if (firstPage is MeetingWizardInviteConfirmationFinishedView)
                {
                    Navigation.RemovePage(firstPage);
                }
            }

            // The settings are read first because both the token registration and the pin refresh
            // send the stored email address.
            var userSettings = await Akavache.BlobCache.UserAccount.GetObject<UserSettings>(Concrete.Constants.UserSettingsKey);

            // The token is sent only when an email address is stored. A failure is logged, and the
            // pin refresh still runs.
            if (!string.IsNullOrEmpty(userSettings.EmailAddress))
            {
                try
                {
                    var apiClient = new EltadexApiClient();

                    await apiClient.SendPushNotificationToken(userSettings.EmailAddress);
                }
                catch (Exception ex) 
                {
                    Console.WriteLine(ex);
                }
            }

            //  Fetch stored pins from the server & update recording options
            var pins = await BlobCache.UserAccount.GetAllObjects<ConferencePin>();

            if (pins != null && pins.Any())
            {
                // The refresh uses the IEltadexApiClient registered with Splat's locator, while
                // the other calls on this page construct EltadexApiClient directly.
                var apiClient = Locator.Current.GetService<IEltadexApiClient>();

                // The request carries the admin PIN of each cached ConferencePin together with the
                // email address.
                var adminPins = pins.Select(p => p.AdminPin).ToList();

                try
                {
                    var refreshStoredPinsRequestDto = new RefreshStoredPinsRequestDto
                    {
                        EmailAddress = userSettings.EmailAddress,
                        AdminPins = adminPins
                    };

                    var response = await apiClient.RefreshStoredPins(refreshStoredPinsRequestDto);

                    //  Update local pins
                    var mergedPins = new Dictionary<string, ConferencePin>();
                    // Each server record becomes a ConferencePin keyed by its user PIN.
                    foreach (var pinDto in response)
                    {
                        var pin = new Concrete.ConferencePin
                        {
                            AdminPin = pinDto.adminPIN,
                            LastUsed = pinDto.LastUsed,
                            UserPin = pinDto.userPIN,
                            ReadOnlyPin = pinDto.readonlyPIN,
                            Recording = pinDto.Record
                        };

                        // Dictionary.Add throws on a repeated user PIN. That sends control to the
                        // catch, so the cache is not rewritten.
                        mergedPins.Add(pin.UserPin, pin);

                        //  Update active pin
                        var activePin = await BlobCache.UserAccount.GetObject<ActivePin>(Constants.ActiveConferenceKey);

                        // The active pin is reread for every record. When it matches, the checkbox
                        // and the cached active pin take the server's Record value.
                        if (activePin.UserPin == pinDto.userPIN)
                        {
                            RecordingEnabled.IsChecked = pin.Recording;
                            activePin.Record = pin.Recording;
                            await BlobCache.UserAccount.InsertObject(Constants.ActiveConferenceKey, activePin);
                        }
                    }

                    // Invalidating before inserting makes the cache hold exactly the server's
                    // list, so pins the server omits are dropped. Both steps run only after the
                    // whole loop succeeds.
                    await BlobCache.UserAccount.InvalidateAllObjects<ConferencePin>();
                    await BlobCache.UserAccount.InsertAllObjects(mergedPins);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }

            // Reloads the view model from the cache just rewritten, so the label and recording
            // state reflect the server's data.
            RefreshActivePin();
        }

        /// <summary>
        /// Uses two lookups. The active-pin entry supplies a UserPin, which is the key of that
        /// PIN's ConferencePin entry, as written by InsertAllObjects with the dictionary keys.
        /// Errors from either lookup are swallowed, and the view model keeps its previous values.
        /// </summary>
        private void RefreshActivePin()
        {
            BlobCache.UserAccount
                .GetObject<ActivePin>(Concrete.Constants.ActiveConferenceKey)
                .Subscribe(async activePin =>
                {
                    try
                    {
                        // The continuation is moved to the main thread before the bound view model
                        // properties are set.
                        var conferencePin = await BlobCache.UserAccount
                        .GetObject<ConferencePin>(activePin.UserPin)
                        .ObserveOn(RxApp.MainThreadScheduler);
                        ViewModel.UserPin = conferencePin.UserPin;
                        ViewModel.AdminPin = conferencePin.AdminPin;
                        ViewModel.Record = conferencePin.Recording;
                    }
                    catch (Exception)
                    {

                    }

                },
                ex =>
                {

                });
        }
    }
}
