/*
 * Declares the conference service's HTTP surface for Refit, which generates the client at runtime.
 * Every call is a POST to a route under /Conferences, relative to the base address the client is
 * built with. Parameters marked [Body] are serialized into the request body. Methods returning
 * HttpResponseMessage hand back the raw response, so callers must check the status themselves,
 * because Refit does not throw on error codes for that return type. Typed returns are deserialized
 * from the response body, and Refit raises an ApiException when the status is not successful.
 */
using ELTADEX.Shared.DTOs;
using ELTADEX.Views;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace ELTADEX.Abstract
{
    public interface IEltadexApi
    {
        /// <summary>
        /// Typed result, so a failed status throws rather than returning null.
        /// </summary>
        [Post("/Conferences/New")]
        Task<ConferenceCreationDto> CreateNewConference(
            [Body]ConferenceCreationRequestDto queueConfigurationDto
        );

        [Post("/Conferences/UpdateCustomer")]
        Task<HttpResponseMessage> UpdateCustomer(UpdateConferenceNameAndEmailRequestDto dto);

        [Post("/Conferences/CreateMeeting")]
        Task<HttpResponseMessage> CreateMeeting(
            [Body] MeetingRequestDetailDto dto
        );

        [Post("/Conferences/CancelConference")]
        Task<HttpResponseMessage> CancelConference(
            [Body] CancelConferenceRequestDto cancelConferenceRequestDto
        );

        [Post("/Conferences/Reschedule")]
        Task<HttpResponseMessage> RescheduleConference(
            [Body] RescheduleConferenceRequestDto rescheduleConferenceRequestDto
        );

        [Post("/Conferences/RequestValidationPinCode")]
        Task<HttpResponseMessage> RequestValidationPinCode(
            [Body] EmailValidationPinCodeRequestModel pinCodeRequestModel
        );

        /// <summary>
        /// Only the raw response comes back, so any validity answer must be read from its status or
        /// body.
        /// </summary>
        [Post("/Conferences/IsValidConferenceLinkCode/")]
        Task<HttpResponseMessage> IsValidConferenceLinkCode(
            [Body] IsValidConferenceLinkCodeRequestDto isValidConferenceLinkCodeRequestDto
        );

        /// <summary>
        /// Deserializes the response body into the list of pins for the account described in the
        /// request.
        /// </summary>
        [Post("/Conferences/GetPins/")]
        Task<IEnumerable<ConferencePinDto>> GetConferencePins([Body]RefreshPinRequestDto refreshPinRequestDto);

        [Post("/Conferences/GetMeetings/")]
        Task<List<MeetingDto>> GetMeetings([Body]GetMeetingDetailsRequestDto meetingRequestDto);

        [Post("/Conferences/Prescreen/")]
        Task<HttpResponseMessage> PrescreenConference(
            [Body]PrescreenRequestDto prescreenRequest
        );

        /// <summary>
        /// Returns the undecoded response content so the caller can read or stream the recording
        /// itself.
        /// </summary>
        [Post("/Conferences/Download")]
        Task<HttpContent> DownloadConferenceRecording([Body] DownloadConferenceRequestDto downloadConferenceRequestDto);

        
        [Post("/Conferences/PushNotificationToken")]
        Task<HttpResponseMessage> SendPushNotificationToken(
             [Body]PushNotificationTokenDto pushNotificationTokenDto
        );


        [Post("/Conferences/UpdateConferenceRecordingEnabled")]
        Task<HttpResponseMessage> UpdateConferenceRecordingEnabled(
            [Body]ConferenceUpdateRequestDto conferenceUpdateRequestDto
        );

        /// <summary>
        /// Returns the refreshed pin list directly, unlike the message-returning maintenance calls
        /// around it.
        /// </summary>
        [Post("/Conferences/RefreshStoredPins")]
        Task<IEnumerable<ConferencePinDto>> RefreshStoredPins([Body] RefreshStoredPinsRequestDto dto);

        [Post("/Conferences/DeleteRecording")]
        Task<HttpResponseMessage> DeleteRecording(
            [Body]DeleteRecordingRequestDto dto
        ); 
    }
}
