/*
 * Names a recording by admin PIN and recording date, along with the requester's email.
 */
using System;
namespace ELTADEX.Shared.DTOs
{
    public class DeleteRecordingRequestDto
    {
        public string AdminPin { get; set; }
        public DateTime RecordDate { get; set; }
        public string EmailAddress { get; set; }
    }
}
