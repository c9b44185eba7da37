using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.ViewGroup
	/// </summary>
	public partial class ViewGroupEvents : ViewEvents
	{
		ViewGroup _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewGroupEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public ViewGroupEvents(ViewGroup This) : base(This)
		{
			_this = This;
		}
	}
}
