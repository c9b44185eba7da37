using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Net
{
	/// <summary>
	/// Mixin for adding Events to Android.Net.ConnectivityManager
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Net.ConnectivityManagerEvents Events( this Android.Net.ConnectivityManager This)
		{
			return new Android.Net.ConnectivityManagerEvents(This);
		}
	}
}
