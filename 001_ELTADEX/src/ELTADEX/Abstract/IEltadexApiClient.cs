/*
 * Offers conference operations that take plain names, emails, pins and dates instead of request
 * DTOs. RefreshStoredPins is the exception and takes its DTO unchanged. Some calls return typed
 * results and others return the raw HttpResponseMessage.
 */
using ELTADEX.Shared.DTOs;
using ELTADEX.Views;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ELTADEX.Abstract
{
    public interface IEltadexApiClient
    {
        Task<ConferenceCreationDto> CreateConferencePin(
            string fullName,
            string email
        );

        Task<HttpResponseMessage> PrescreenConference(
            string userSettingsPrescreeningMobileNumber, 
            string adminPin,
            string userSettingsEmailAddress
        );
        Task<HttpResponseMessage> UpdateConferenceRecordingEnabled(string adminPin, string email, bool enableRecording);
        Task<IEnumerable<ConferencePinDto>> RefreshStoredPins(RefreshStoredPinsRequestDto refreshStoredPinsRequestDto);
        /// <summary>
        /// The recording is identified by its date together with the admin pin and email.
        /// </summary>
        Task<HttpResponseMessage> DeleteRecording(DateTime meetRecordingDate, string meetAdminPin, string userSettingsEmailAddress);
    }
}
