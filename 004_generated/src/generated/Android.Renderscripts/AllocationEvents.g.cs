using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Renderscripts
{
	/// <summary>
	/// Events for Android.Renderscripts.Allocation
	/// </summary>
	public partial class AllocationEvents
	{
		Allocation _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="AllocationEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public AllocationEvents(Allocation This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Buffer Available
		/// </summary>
		public IObservable<Allocation.BufferAvailableEventArgs> BufferAvailable
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<Allocation.BufferAvailableEventArgs>, Allocation.BufferAvailableEventArgs>(
					h => _this.BufferAvailable += h,
					h => _this.BufferAvailable -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
