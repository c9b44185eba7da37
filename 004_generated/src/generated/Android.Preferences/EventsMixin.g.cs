using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Preferences
{
	/// <summary>
	/// Mixin for adding Events to Android.Preferences.Preference
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Preferences.PreferenceEvents Events( this Android.Preferences.Preference This)
		{
			return new Android.Preferences.PreferenceEvents(This);
		}
	}
}
