/*
 * Backs a settings screen that keeps the user's settings in the Akavache UserAccount cache, links
 * the account through an emailed PIN and fetches the user's conference pins. Construction loads
 * UserSettings from the cache, which sets ValidatedPinCode and raises the app's link-status flag;
 * the flag's handler builds the instruction text and then clears the flag. Linking is a chain:
 * LinkAccountRequest asks the API to email a PIN, a successful reply runs RequestPinCode to ask
 * the view for that PIN, the answer sets PinCodeToValidate, which runs validation, and a
 * successful validation stores the PIN as ValidatedPinCode. Any non-empty ValidatedPinCode then
 * triggers fetching all conference pins, which are written to the cache keyed by user pin. Logout
 * asks the view for confirmation before clearing the cache.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Reactive.Concurrency;
using ReactiveUI;
using System.Reactive.Subjects;
using Acr.UserDialogs;
using Akavache;
using System.Threading.Tasks;
using System.Linq.Expressions;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using ELTADEX.Shared.DTOs;
using System.Collections.Generic;
using ELTADEX.Concrete;
using System.Net.Http;

namespace ELTADEX.Views {
    public class SettingsViewModel : ReactiveObject {
        [Reactive]
        public string ValidatedPinCode { get; set; }

        [Reactive]
        public string PrescreeningPhoneNumber { get; set; }

        /// <summary>
        /// The view's handler receives the email address and returns the PIN the user entered;
        /// ReactiveUI throws if Handle is called while no handler is registered.
        /// </summary>
        public Interaction<string, string> RequestPinCodeInteraction { get; set; } = new Interaction<string, string>() ;

        /// <summary>
        /// The view's handler answers whether to log out, and only a true answer reaches the logout
        /// subscription.
        /// </summary>
        public Interaction<Unit, bool> ConfirmLogoutInteraction { get; set; } = new Interaction<Unit, bool>();

        public SettingsViewModel() {
            var app = Application.Current as App;

            // Throttle waits until the number has been unchanged for one second, so typing writes
            // the cache once per pause rather than once per keystroke; each write reads the stored
            // settings fresh and replaces only the mobile number.
            this.WhenAnyValue(model => model.PrescreeningPhoneNumber)
                .Where(num => num != null)
                .Throttle(TimeSpan.FromSeconds(1))
                .Subscribe(async phoneNumber => {
                    var settings = await BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey);
                    settings.PrescreeningMobileNumber = phoneNumber;
                    await BlobCache.UserAccount.InsertObject(Constants.UserSettingsKey, settings);
                });


            // Kept in a variable so logout can dispose it. The handler loads settings if none are
            // held yet, picks the instruction text by whether an authenticated PIN is stored, and
            // resets the flag to false so a later change can fire it again.
            var linkStatusChangedSubscription = app.AppStatus.HasLinkStatusChangedObservable
                .Where(statusChanged => statusChanged == true)
                .Subscribe(async _ => {
                if (UserSettings == null) {
                    var settings = await BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey);
                    UserSettings = settings;
                }

                if (UserSettings.PrescreeningMobileNumber != null) {
                    PrescreeningPhoneNumber = UserSettings.PrescreeningMobileNumber;
                }

                LinkInstructionText = string.IsNullOrEmpty(UserSettings.AuthenticatedPinCode) 
                    ? $"If you have used the Con-Flab website before then you can import your past conferences and recordings into this app. To do this we will need to " +
                            $"send a PIN code to your email address ({UserSettings.EmailAddress}) which you can then enter into this app to complete the process."
                    : $"You have linked your CON-FLAB account to {UserSettings.EmailAddress}" ;

                app.AppStatus.HasLinkStatusChanged = false;
            });

            BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey).Subscribe(settings => {
                if (settings != null) {
                    UserSettings = settings;
                    ValidatedPinCode = settings.AuthenticatedPinCode;

                    // Raising the flag here makes the handler above build the instruction text
                    // from the settings just loaded.
                    app.AppStatus.HasLinkStatusChanged = true;

                    if (UserSettings.PrescreeningMobileNumber != null) {
                        PrescreeningPhoneNumber = UserSettings.PrescreeningMobileNumber;

                    }
                }
            });
            EltadexApiClient apiClient = new EltadexApiClient();

            RequestLogout = ReactiveCommand.CreateFromObservable(
                () => ConfirmLogoutInteraction.Handle(Unit.Default));

            RequestLogout.Where(logout => logout).Subscribe(_ =>  {
                linkStatusChangedSubscription.Dispose();
                // InvalidateAll removes every entry in the UserAccount cache, including the
                // settings and any stored pins, and then the app's RefreshPins command is run.
                BlobCache.UserAccount.InvalidateAll().Subscribe();

                (Application.Current as App).AppStatus.RefreshPins.Execute().Subscribe();
            });

            // The command parameter is ignored; the PIN comes from PinCodeToValidate and the
            // address from UserSettings.
            ValidateCustomersPinCodeWithApi = ReactiveCommand.CreateFromTask<string, HttpResponseMessage>(_ => {
                return apiClient.ValidateConferenceLinkCode(PinCodeToValidate, UserSettings.EmailAddress);
            });

            // Only successful responses pass, and the rest leave the PIN unvalidated. The PIN is
            // written to the cache before ValidatedPinCode is set, because setting it starts the
            // pin fetch.
            ValidateCustomersPinCodeWithApi.Where(httpStatus => httpStatus.IsSuccessStatusCode)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ => {
                UserSettings.AuthenticatedPinCode = PinCodeToValidate;
                await BlobCache.UserAccount.InsertObject(Constants.UserSettingsKey, UserSettings);
                ValidatedPinCode = PinCodeToValidate;
                app.AppStatus.HasLinkStatusChanged = true;
            });

            RequestPinCode = ReactiveCommand.CreateFromObservable(
                () => RequestPinCodeInteraction.Handle(UserSettings.EmailAddress));

            // Null or empty answers are dropped, so no validation request is sent for them.
            RequestPinCode.Where(rp => !string.IsNullOrEmpty(rp)).Subscribe(pinCode => {
                PinCodeToValidate = pinCode;
            });

            // Whenever PinCodeToValidate changes to a non-null value, the validation command runs
            // with it.
            this.WhenAnyValue(model => model.PinCodeToValidate)
                .Where(pinCode => pinCode != null)
                .InvokeCommand(ValidateCustomersPinCodeWithApi);

            // Linking is enabled only while no PIN has been validated, so an account that is
            // already linked cannot request a new PIN.
            var linkAccountCanExecute = this.WhenAnyValue(
                model => model.ValidatedPinCode,
                (pinCode) => string.IsNullOrEmpty(pinCode));

            _hasAuthenticatedPinCode = this.WhenAnyValue(model => model.ValidatedPinCode)
                .Select(pinCode => !string.IsNullOrEmpty(pinCode))
                .ToProperty(this, model => model.HasAuthenticatedPinCode);

            LinkAccountRequest = ReactiveCommand.CreateFromTask(async () => {
                var userRequestModel = new EmailValidationPinCodeRequestModel {
                    FullName = UserSettings.FullName,
                    Email = UserSettings.EmailAddress,
                };
                return await apiClient.RequestValidationPinCode(userRequestModel);
            }, linkAccountCanExecute);

            LinkAccountRequest.Where(status => status.IsSuccessStatusCode)
                .Select(_ => Unit.Default)
                .InvokeCommand(RequestPinCode);

            var canRequestFreshPins = this.WhenAnyValue(
                model => model.ValidatedPinCode,
                (string pinCode) => !string.IsNullOrEmpty(ValidatedPinCode));

            RequestAllConferencePinsFromApi = ReactiveCommand.CreateFromTask(() => 
                apiClient.GetConferencePins(ValidatedPinCode, UserSettings.EmailAddress), canRequestFreshPins);

            // The mapping runs on a thread-pool thread. Pins are keyed by UserPin, and if two DTOs
            // share a user pin, Dictionary.Add throws and the loop stops there.
            RequestAllConferencePinsFromApi.Subscribe(async dtos => {
                await Task.Run(() => {
                    IList<ConferencePinDto> pinDtos = dtos as IList<ConferencePinDto> ?? dtos.ToList();

                    Dictionary <string, ConferencePin> pins = new Dictionary<string, ConferencePin>();

                    foreach(var dto in pinDtos) {
                        var pin = new ConferencePin() {
                            AdminPin = dto.adminPIN,
                            UserPin = dto.userPIN,
                            LastUsed = dto.LastUsed,
                            Recording = dto.Record
                        };

                        pins.Add(pin.UserPin, pin);
                    }

                    // RefreshPins runs only after all the pins have been written, while
                    // NewConferenceListDataAvailable is set straight away without waiting for that
                    // write.
                    BlobCache.UserAccount.InsertAllObjects(pins).Subscribe(_ => { app.AppStatus.RefreshPins.Execute().Subscribe(); });

                    app.AppStatus.NewConferenceListDataAvailable = true;
                });
            });

            // Fetches the pins whenever ValidatedPinCode becomes non-empty, whether it came from
            // the initial load or from a new validation.
            this.WhenAnyValue(model => model.ValidatedPinCode)
                .Where(pin => !string.IsNullOrEmpty(pin))
                .Select(_ => Unit.Default)
                .InvokeCommand(RequestAllConferencePinsFromApi);
        }

        /// <summary>
        /// Derived from ValidatedPinCode, so it is true exactly when that code is non-empty.
        /// </summary>
        private readonly ObservableAsPropertyHelper<bool> _hasAuthenticatedPinCode;
        public bool HasAuthenticatedPinCode => _hasAuthenticatedPinCode.Value;

        public ReactiveCommand<Unit, bool> RequestLogout { get; set; }

        public ReactiveCommand<Unit, IEnumerable<ConferencePinDto>> RequestAllConferencePinsFromApi { get; set; }

        [Reactive]
        public string PinCodeToValidate { get; set; }

        public ReactiveCommand<String, HttpResponseMessage> ValidateCustomersPinCodeWithApi { get; set; }

        public ReactiveCommand<Unit, String> RequestPinCode { get; set; }

        public UserSettings UserSettings { get; set; }

        public ReactiveCommand<Unit, HttpResponseMessage> LinkAccountRequest { get; set; }

        [Reactive]
        public string LinkInstructionText { get; set; }
    }
}
