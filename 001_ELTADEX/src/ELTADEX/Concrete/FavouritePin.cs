/*
 * Holds only the user pin of a conference marked as a favourite.
 */
namespace ELTADEX.Concrete
{
    public class FavouritePin
    {
        public string UserPin { get; set; }
    }
}
