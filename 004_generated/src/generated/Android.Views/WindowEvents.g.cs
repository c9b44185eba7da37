using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.Window
	/// </summary>
	public partial class WindowEvents
	{
		Window _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="WindowEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public WindowEvents(Window This)
		{
			_this = This;
		}
	}
}
