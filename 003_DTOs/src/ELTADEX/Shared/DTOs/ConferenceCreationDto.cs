/*
 * Groups a conference id, three PINs, a day count and a recording flag into one payload.
 */
namespace ELTADEX.Shared.DTOs
{
    public class ConferenceCreationDto 
    {
        /// <summary>
        /// Empty constructor, so a new instance has null PINs, zero id and days, and Record false.
        /// </summary>
        public ConferenceCreationDto()
        {
        }

        public int ConferenceId { get; set; }

        public string AdminPin { get; set; }
        public string ReadOnlyPin { get; set; }
        public string UserPin { get; set; }
        public int DaysValid { get; set; }
        public bool Record { get; set; }
    }
}
