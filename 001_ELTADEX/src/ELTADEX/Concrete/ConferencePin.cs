/*
 * Pin record kept in the user-account cache. It can be built empty or copied from a
 * ConferenceCreationDto, whose admin, user and read-only pins and record flag it takes.
 */
using System;
using ELTADEX.Shared.DTOs;

namespace ELTADEX.Concrete
{
    public class ConferencePin
    {
        public ConferencePin()
        {
        }

        public ConferencePin(ConferenceCreationDto confDto)
        {
            AdminPin = confDto.AdminPin;
            UserPin = confDto.UserPin;
            ReadOnlyPin = confDto.ReadOnlyPin;
            Recording = confDto.Record;
        }

        public string AdminPin { get; set; }
        public string ReadOnlyPin { get; set; }
        public string UserPin { get; set; }
        public int DaysValid { get; private set; }
        public DateTime LastUsed { get; set; }
        /// <summary>
        /// Defaults to true, so an object made with the empty constructor records unless changed.
        /// </summary>
        public bool Recording { get; set; } = true;
    }
}
