using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.OS
{
	/// <summary>
	/// Events for Android.OS.CancellationSignal
	/// </summary>
	public partial class CancellationSignalEvents
	{
		CancellationSignal _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="CancellationSignalEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public CancellationSignalEvents(CancellationSignal This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Cancel Event
		/// </summary>
		public IObservable<EventArgs> CancelEvent
		{
			get
			{
				return Observable.FromEventPattern<EventHandler, EventArgs>(
					h => _this.CancelEvent += h,
					h => _this.CancelEvent -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
