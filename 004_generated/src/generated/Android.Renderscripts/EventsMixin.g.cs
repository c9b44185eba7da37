using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
namespace Android.Renderscripts
{
	/// <summary>
	/// Mixin for adding Events to Android.Renderscripts.Allocation
	/// </summary>
	public static class EventsMixin
	{
		/// <summary>
		/// event hooks
		/// </summary>
		/// <returns>The events.</returns>
		public static Android.Renderscripts.AllocationEvents Events( this Android.Renderscripts.Allocation This)
		{
			return new Android.Renderscripts.AllocationEvents(This);
		}
	}
}
