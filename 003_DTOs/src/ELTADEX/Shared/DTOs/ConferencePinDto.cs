/*
 * Holds three PIN strings with a last-used time, creation date, day count and recording flag.
 */
using System;
namespace ELTADEX.Shared.DTOs
{
    public class ConferencePinDto
    {
        public string adminPIN { get; set; }
        public string readonlyPIN { get; set; }
        public string userPIN { get; set; }
        /// <summary>
        /// Unset DateTime properties hold DateTime.MinValue, not null, because they are
        /// non-nullable.
        /// </summary>
        public DateTime LastUsed { get; set; }
        public int daysValid { get; set; }
        public DateTime creationDATE { get; set; }
        public bool Record { get; set; }
    }
}
