using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.ActionProvider
	/// </summary>
	public partial class ActionProviderEvents
	{
		ActionProvider _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionProviderEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public ActionProviderEvents(ActionProvider This)
		{
			_this = This;
		}
	}
}
