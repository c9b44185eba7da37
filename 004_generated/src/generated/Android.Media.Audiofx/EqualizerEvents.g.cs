using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.Audiofx
{
	/// <summary>
	/// Events for Android.Media.Audiofx.Equalizer
	/// </summary>
	public partial class EqualizerEvents : AudioEffectEvents
	{
		Equalizer _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="EqualizerEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public EqualizerEvents(Equalizer This) : base(This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Parameter
		/// </summary>
		public IObservable<Equalizer.ParameterChangeEventArgs> Parameter
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<Equalizer.ParameterChangeEventArgs>, Equalizer.ParameterChangeEventArgs>(
					h => _this.Parameter += h,
					h => _this.Parameter -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
