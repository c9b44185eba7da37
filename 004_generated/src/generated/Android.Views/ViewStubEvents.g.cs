using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.ViewStub
	/// </summary>
	public partial class ViewStubEvents : ViewEvents
	{
		ViewStub _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewStubEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public ViewStubEvents(ViewStub This) : base(This)
		{
			_this = This;
		}
	}
}
