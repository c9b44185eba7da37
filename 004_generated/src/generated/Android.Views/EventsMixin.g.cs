using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Views
{
	/// <summary>
	/// Mixin for adding Events to Android.Views.ActionProvider
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.ActionProviderEvents Events( this Android.Views.ActionProvider This)
		{
			return new Android.Views.ActionProviderEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.GestureDetectorEvents Events( this Android.Views.GestureDetector This)
		{
			return new Android.Views.GestureDetectorEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.TextureViewEvents Events( this Android.Views.TextureView This)
		{
			return new Android.Views.TextureViewEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.ViewEvents Events( this Android.Views.View This)
		{
			return new Android.Views.ViewEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.ViewGroupEvents Events( this Android.Views.ViewGroup This)
		{
			return new Android.Views.ViewGroupEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.ViewStubEvents Events( this Android.Views.ViewStub This)
		{
			return new Android.Views.ViewStubEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.ViewTreeObserverEvents Events( this Android.Views.ViewTreeObserver This)
		{
			return new Android.Views.ViewTreeObserverEvents(This);
		}
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Views.WindowEvents Events( this Android.Views.Window This)
		{
			return new Android.Views.WindowEvents(This);
		}
	}
}
