using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Media.Audiofx
{
	/// <summary>
	/// Mixin for adding Events to Android.Media.Audiofx.AudioEffect, BassBoost, EnvironmentalReverb, Equalizer, PresetReverb, Virtualizer
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.Audiofx.AudioEffectEvents Events( this Android.Media.Audiofx.AudioEffect This)
		{
			return new Android.Media.Audiofx.AudioEffectEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.Audiofx.BassBoostEvents Events( this Android.Media.Audiofx.BassBoost This)
		{
			return new Android.Media.Audiofx.BassBoostEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.Audiofx.EnvironmentalReverbEvents Events( this Android.Media.Audiofx.EnvironmentalReverb This)
		{
			return new Android.Media.Audiofx.EnvironmentalReverbEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.Audiofx.EqualizerEvents Events( this Android.Media.Audiofx.Equalizer This)
		{
			return new Android.Media.Audiofx.EqualizerEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.Audiofx.PresetReverbEvents Events( this Android.Media.Audiofx.PresetReverb This)
		{
			return new Android.Media.Audiofx.PresetReverbEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Media.Audiofx.VirtualizerEvents Events( this Android.Media.Audiofx.Virtualizer This)
		{
			return new Android.Media.Audiofx.VirtualizerEvents(This);
		}
	}
}
