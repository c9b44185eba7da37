/*
 * An Image with an added AspectEx property that this class only stores.
 */
using Xamarin.Forms;

namespace ELTADEX
{
    public class ImageEx : Image
    {
        public AspectEx AspectEx { get; set; }
    }
}
