/*
 * Wraps every call the app makes to the conference server. Each method packs its arguments into a
 * request DTO, or passes the caller's DTO through, and returns the task of the matching
 * IEltadexApi call without awaiting it, so nothing is retried, logged or status-checked here. All
 * methods share one Refit client, made once per instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ELTADEX.Abstract;
using ELTADEX.Shared.DTOs;
using ELTADEX.Views;
using Refit;
using Xamarin.Forms;

namespace ELTADEX.Concrete
{
    public class EltadexApiClient : IEltadexApiClient
    {
        // The conference server's address comes from the ELTADEX_API_URL setting.
        private readonly IEltadexApi _api =
            RestService.For<IEltadexApi>(Environment.GetEnvironmentVariable("ELTADEX_API_URL") ?? "http://localhost:5000");

        /// <summary>
        /// Refit deserializes the reply into ConferenceCreationDto, so a non-success status reaches
        /// the caller as a thrown ApiException rather than as a value.
        /// </summary>
        public Task<ConferenceCreationDto> CreateConferencePin(string fullName, string email) =>
            _api.CreateNewConference(new ConferenceCreationRequestDto { FullName = fullName, EmailAddress = email });

        /// <summary>
        /// Like the other methods that return HttpResponseMessage, this leaves the status code for
        /// the caller to check, since Refit does not throw on an error status for that return type.
        /// </summary>
        public Task<HttpResponseMessage> PrescreenConference(string userSettingsPrescreeningMobileNumber, string adminPin, string userSettingsEmailAddress) =>
            _api.PrescreenConference(new PrescreenRequestDto
            {
                MobileNumber = userSettingsPrescreeningMobileNumber,
                AdminPin = adminPin,
                EmailAddress = userSettingsEmailAddress
            });

        public Task<HttpResponseMessage> UpdateConferenceRecordingEnabled(string adminPin, string email, bool enableRecording) =>
            _api.UpdateConferenceRecordingEnabled(new ConferenceUpdateRequestDto { AdminPin = adminPin, EmailAddress = email, Record = enableRecording });

        public Task<IEnumerable<ConferencePinDto>> RefreshStoredPins(RefreshStoredPinsRequestDto refreshStoredPinsRequestDto) =>
            _api.RefreshStoredPins(refreshStoredPinsRequestDto);

        public Task<HttpResponseMessage> DeleteRecording(DateTime meetRecordingDate, string meetAdminPin, string userSettingsEmailAddress) =>
            _api.DeleteRecording(new DeleteRecordingRequestDto { RecordDate = meetRecordingDate, AdminPin = meetAdminPin, EmailAddress = userSettingsEmailAddress });

        /// <summary>
        /// The inviteId is sent as iphone_conf_invites_id, the same field that Meeting carries.
        /// </summary>
        public Task<HttpResponseMessage> RescheduleConference(string email, string adminPin, DateTime newDate, int inviteId) =>
            _api.RescheduleConference(new RescheduleConferenceRequestDto
            {
                HostEmailAddress = email,
                AdminPin = adminPin,
                NewDate = newDate,
                iphone_conf_invites_id = inviteId
            });

        public Task<HttpResponseMessage> CancelConference(string email, string adminPin, int inviteId) =>
            _api.CancelConference(new CancelConferenceRequestDto { HostEmailAddress = email, AdminPin = adminPin, iphone_conf_invites_id = inviteId });

        public Task<HttpResponseMessage> CreateMeeting(MeetingRequestDetailDto meetingRequestDetailDto) =>
            _api.CreateMeeting(meetingRequestDetailDto);

        public Task<List<MeetingDto>> GetMeetings(List<string> adminPins) =>
            _api.GetMeetings(new GetMeetingDetailsRequestDto { AdminPins = adminPins });

        public Task<HttpContent> DownloadConferenceRecording(string email, string adminPin, DateTime recordDate) =>
            _api.DownloadConferenceRecording(new DownloadConferenceRequestDto { Email = email, AdminPin = adminPin, RecordDate = recordDate });

        public Task<HttpResponseMessage> ValidateConferenceLinkCode(string code, string email) =>
            _api.IsValidConferenceLinkCode(new IsValidConferenceLinkCodeRequestDto { ValidationPin = code, EmailAddress = email });

        public Task<HttpResponseMessage> RequestValidationPinCode(EmailValidationPinCodeRequestModel pinCodeRequestModel) =>
            _api.RequestValidationPinCode(pinCodeRequestModel);

        public Task<IEnumerable<ConferencePinDto>> GetConferencePins(string validationCode, string email) =>
            _api.GetConferencePins(new RefreshPinRequestDto { ValidationCode = validationCode, EmailAddress = email });

        /// <summary>
        /// The token is taken from the running App's AppStatus at call time; if Application.Current
        /// is not an App, the null-conditional yields null and a null Token is sent.
        /// </summary>
        public Task<HttpResponseMessage> SendPushNotificationToken(string email) =>
            _api.SendPushNotificationToken(new PushNotificationTokenDto
            {
                EmailAddress = email,
                Token = (Application.Current as App)?.AppStatus.PushNotificationToken
            });
    }
}
