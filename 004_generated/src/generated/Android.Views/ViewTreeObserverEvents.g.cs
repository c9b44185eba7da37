using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.ViewTreeObserver
	/// </summary>
	public partial class ViewTreeObserverEvents
	{
		ViewTreeObserver _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewTreeObserverEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public ViewTreeObserverEvents(ViewTreeObserver This)
		{
			_this = This;
		}
	}
}
