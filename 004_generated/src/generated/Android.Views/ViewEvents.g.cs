using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.View
	/// </summary>
	public partial class ViewEvents
	{
		View _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public ViewEvents(View This)
		{
			_this = This;
		}
	}
}
