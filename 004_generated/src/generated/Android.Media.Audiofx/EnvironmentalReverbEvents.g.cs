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
		/// Initializes a new instance of the <see cref="EnvironmentalReverbEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public EnvironmentalReverbEvents(EnvironmentalReverb This) : base(This)
		{
			_this = This;
		}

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
