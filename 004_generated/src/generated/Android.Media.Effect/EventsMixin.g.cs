using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Media.Effect
{
	/// <summary>
	/// Mixin for adding Events to Android.Media.Effect.Effect
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.Effect.EffectEvents Events( this Android.Media.Effect.Effect This)
		{
			return new Android.Media.Effect.EffectEvents(This);
		}
	}
}
