using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.Audiofx
{
	/// <summary>
	/// Events for Android.Media.Audiofx.PresetReverb
	/// </summary>
	public partial class PresetReverbEvents : AudioEffectEvents
	{
		PresetReverb _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="PresetReverbEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public PresetReverbEvents(PresetReverb This) : base(This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Parameter
		/// </summary>
		public IObservable<PresetReverb.ParameterChangeEventArgs> Parameter
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<PresetReverb.ParameterChangeEventArgs>, PresetReverb.ParameterChangeEventArgs>(
					h => _this.Parameter += h,
					h => _this.Parameter -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
