/*
 * Routing effect that carries a border color to the platform effect ELTADEX.BorderColorEffect.
 */
using Xamarin.Forms;

namespace ELTADEX
{
    public class BorderColorEffect : RoutingEffect
    {
        public Color BorderColor { get; set; }

        public BorderColorEffect() : base("ELTADEX.BorderColorEffect")
        {
        }
    }
}
