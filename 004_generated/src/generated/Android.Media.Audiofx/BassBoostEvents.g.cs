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
		/// Initializes a new instance of the <see cref="BassBoostEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public BassBoostEvents(BassBoost This) : base(This)
		{
			_this = This;
		}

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
