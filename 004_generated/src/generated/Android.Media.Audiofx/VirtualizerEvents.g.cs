using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.Audiofx
{
	/// <summary>
	/// Events for Android.Media.Audiofx.Virtualizer
	/// </summary>
	public partial class VirtualizerEvents : AudioEffectEvents
	{
		Virtualizer _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="VirtualizerEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public VirtualizerEvents(Virtualizer This) : base(This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Parameter
		/// </summary>
		public IObservable<Virtualizer.ParameterChangeEventArgs> Parameter
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<Virtualizer.ParameterChangeEventArgs>, Virtualizer.ParameterChangeEventArgs>(
					h => _this.Parameter += h,
					h => _this.Parameter -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
