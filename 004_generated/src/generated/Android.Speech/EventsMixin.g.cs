using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Speech
{
	/// <summary>
	/// Mixin for adding Events to Android.Speech.SpeechRecognizer
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Speech.SpeechRecognizerEvents Events( this Android.Speech.SpeechRecognizer This)
		{
			return new Android.Speech.SpeechRecognizerEvents(This);
		}
	}
}
