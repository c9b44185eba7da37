using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.Audiofx
{
	/// <summary>
	/// Events for Android.Media.Audiofx.AudioEffect
	/// </summary>
	public partial class AudioEffectEvents
	{
		AudioEffect _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="AudioEffectEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public AudioEffectEvents(AudioEffect This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Control Status
		/// </summary>
		public IObservable<AudioEffect.ControlStatusChangeEventArgs> ControlStatus
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<AudioEffect.ControlStatusChangeEventArgs>, AudioEffect.ControlStatusChangeEventArgs>(
					h => _this.ControlStatus += h,
					h => _this.ControlStatus -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Enable Status
		/// </summary>
		public IObservable<AudioEffect.EnableStatusChangeEventArgs> EnableStatus
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<AudioEffect.EnableStatusChangeEventArgs>, AudioEffect.EnableStatusChangeEventArgs>(
					h => _this.EnableStatus += h,
					h => _this.EnableStatus -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
