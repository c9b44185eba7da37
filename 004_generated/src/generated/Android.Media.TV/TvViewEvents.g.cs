using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.TV
{
	/// <summary>
	/// Events for Android.Media.TV.TvView
	/// </summary>
	public partial  class TvViewEvents : Android.Views.ViewGroupEvents
	{

		TvView _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="TvViewEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public TvViewEvents(TvView This) : base(This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Unhandled Input Event
		/// </summary>
		public IObservable<Android.Media.TV.TvView.UnhandledInputEventEventArgs> UnhandledInputEvent
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<Android.Media.TV.TvView.UnhandledInputEventEventArgs>, Android.Media.TV.TvView.UnhandledInputEventEventArgs>(
					h => _this.UnhandledInputEvent += h,
					h => _this.UnhandledInputEvent -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
