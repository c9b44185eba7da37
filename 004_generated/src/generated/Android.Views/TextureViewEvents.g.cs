using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Views
{
	/// <summary>
	/// Events for Android.Views.TextureView
	/// </summary>
	public partial class TextureViewEvents : ViewEvents
	{
		TextureView _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextureViewEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public TextureViewEvents(TextureView This) : base(This)
		{
			_this = This;
		}
	}
}
