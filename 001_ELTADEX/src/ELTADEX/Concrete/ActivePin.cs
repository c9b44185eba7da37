/*
 * Plain holder for a conference's user and admin pins and its recording flag.
 */
namespace ELTADEX.Concrete
{
    public class ActivePin
    {
        public string UserPin { get; set; }
        public string AdminPin { get; set; }
        /// <summary>
        /// Recording is on unless set otherwise.
        /// </summary>
        public bool Record { get; set; } = true;
    }
}
