using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Sax
{
	/// <summary>
	/// Mixin for adding Events to Android.Sax.Element
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Sax.ElementEvents Events( this Android.Sax.Element This)
		{
			return new Android.Sax.ElementEvents(This);
		}
	}
}
