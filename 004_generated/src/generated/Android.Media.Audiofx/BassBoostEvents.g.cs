using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.Audiofx
{
	/// <summary>
	/// Events for Android.Media.Audiofx.BassBoost
	/// </summary>
	public partial class BassBoostEvents : AudioEffectEvents
	{
		BassBoost _this;

		/// <summary>
		/// Occurs when Parameter
		/// </summary>
		public IObservable<BassBoost.ParameterChangeEventArgs> Parameter
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<BassBoost.ParameterChangeEventArgs>, BassBoost.ParameterChangeEventArgs>(
					h => _this.Parameter += h,
					h => _this.Parameter -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
