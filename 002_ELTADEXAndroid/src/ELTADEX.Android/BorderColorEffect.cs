/*
 * Android side of the shared BorderColorEffect, exported under the ELTADEX resolution group; on
 * attach it finds the first shared effect of that type on the element and converts its colour to
 * an Android colour.
 */
using System.Linq;
using ELTADEX;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("ELTADEX")]
[assembly: ExportEffect(typeof(ELTADEX.Droid.BorderColorEffect), "BorderColorEffect")]
namespace ELTADEX.Droid
{
    public class BorderColorEffect : PlatformEffect
    {
		protected override void OnAttached ()
		{
			var control = (Android.Widget.EditText)Control;
			var effect = (ELTADEX.BorderColorEffect)Element.Effects.FirstOrDefault (e => e is ELTADEX.BorderColorEffect);

            if (effect != null) 
			{
				Android.Graphics.Color borderColor = effect.BorderColor.ToAndroid ();
			}
		}
		protected override void OnDetached ()
		{

		}
	}
}
