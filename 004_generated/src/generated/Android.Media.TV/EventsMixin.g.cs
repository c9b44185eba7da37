using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Media.TV
{
	/// <summary>
	/// Mixin for adding Events to Android.Media.TV.TvView
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.TV.TvViewEvents Events( this Android.Media.TV.TvView This)
		{
			return new Android.Media.TV.TvViewEvents(This);
		}
	}
}
