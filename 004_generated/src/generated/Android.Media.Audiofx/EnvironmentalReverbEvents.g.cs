using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.Audiofx
{
	/// <summary>
	/// Events for Android.Media.Audiofx.EnvironmentalReverb
	/// </summary>
	public partial class EnvironmentalReverbEvents : AudioEffectEvents
	{
		EnvironmentalReverb _this;

		/// <summary>
		/// Occurs when Parameter
		/// </summary>
		public IObservable<EnvironmentalReverb.ParameterChangeEventArgs> Parameter
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<EnvironmentalReverb.ParameterChangeEventArgs>, EnvironmentalReverb.ParameterChangeEventArgs>(
					h => _this.Parameter += h,
					h => _this.Parameter -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
