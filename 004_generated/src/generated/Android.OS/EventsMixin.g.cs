using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.OS
{
	/// <summary>
	/// Mixin for adding Events to Android.OS.CancellationSignal
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.OS.CancellationSignalEvents Events( this Android.OS.CancellationSignal This)
		{
			return new Android.OS.CancellationSignalEvents(This);
		}
	}
}
