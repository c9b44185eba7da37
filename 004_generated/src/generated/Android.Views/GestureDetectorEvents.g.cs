using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.GestureDetector
	/// </summary>
	public partial class GestureDetectorEvents
	{
		GestureDetector _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="GestureDetectorEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public GestureDetectorEvents(GestureDetector This)
		{
			_this = This;
		}
	}
}
