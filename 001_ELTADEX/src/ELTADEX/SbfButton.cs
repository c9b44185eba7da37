/*
 * A Button subclass with no added members or behavior.
 */
using Xamarin.Forms;

namespace ELTADEX
{
    public class SbfButton : Button
    {
    }
}
