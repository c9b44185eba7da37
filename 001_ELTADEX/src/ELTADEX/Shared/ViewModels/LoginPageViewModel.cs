/*
 * Lets a new user create a conference. The command sends the name and email to the server, then
 * stores the user's settings, the new PIN set and the active conference in the local cache, and
 * finally asks the app to refresh its PIN list.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Akavache;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using ELTADEX.Shared.DTOs;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace ELTADEX.Shared.ViewModels
{
    public class LoginPageViewModel : ReactiveObject
    {
        private readonly ObservableAsPropertyHelper<bool> _isGeneratingPin;

        [Reactive]
        public string FullName { get; set; }

        [Reactive]
        public string EmailAddress { get; set; }

        public bool IsGeneratingPin => _isGeneratingPin.Value;

        [Reactive]
        public bool PinGeneratedSuccess { get; set; }

        public ReactiveCommand<Unit, ConferenceCreationDto> CreateConference { get; }

        public LoginPageViewModel()
        {
            var apiClient = Locator.Current.GetService<IEltadexApiClient>();

            // The cache writes run only after the server returns. If the call throws, nothing is
            // stored, ReactiveUI routes the error to ThrownExceptions, and the success handler
            // below does not run.
            CreateConference = ReactiveCommand.CreateFromTask(async () =>
            {
                var confDto = await apiClient.CreateConferencePin(FullName, EmailAddress);

                await BlobCache.UserAccount.InsertObject(Constants.UserSettingsKey, new UserSettings
                {
                    FullName = FullName,
                    EmailAddress = EmailAddress
                });
                await BlobCache.UserAccount.InsertObject(confDto.UserPin, new ConferencePin(confDto));
                await BlobCache.UserAccount.InsertObject(Constants.ActiveConferenceKey, new ActivePin
                {
                    UserPin = confDto.UserPin,
                    AdminPin = confDto.AdminPin,
                    Record = confDto.Record
                });

                return confDto;
            });

            // IsGeneratingPin mirrors IsExecuting, so it is true while a creation is in flight.
            CreateConference.IsExecuting.ToProperty(this, x => x.IsGeneratingPin, out _isGeneratingPin);

            CreateConference.Subscribe(_ =>
            {
                var appStatus = ((App)Application.Current).AppStatus;
                appStatus.RefreshPins.Execute().Subscribe();
                appStatus.HasLinkStatusChanged = true;
                // PinGeneratedSuccess is set here but never reset in this class.
                PinGeneratedSuccess = true;
            });
        }
    }
}
