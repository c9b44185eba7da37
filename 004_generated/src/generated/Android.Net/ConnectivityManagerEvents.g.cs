using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Net
{
	/// <summary>
	/// Events for Android.Net.ConnectivityManager
	/// </summary>
	public partial class ConnectivityManagerEvents
	{
		ConnectivityManager _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectivityManagerEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public ConnectivityManagerEvents(ConnectivityManager This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Default Network Active
		/// </summary>
		public IObservable<EventArgs> DefaultNetworkActive
		{
			get
			{
				return Observable.FromEventPattern<EventHandler, EventArgs>(
					h => _this.DefaultNetworkActive += h,
					h => _this.DefaultNetworkActive -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
