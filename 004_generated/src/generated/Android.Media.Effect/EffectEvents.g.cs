using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Media.Effect
{
	/// <summary>
	/// Events for Android.Media.Effect.Effect
	/// </summary>
	public partial class EffectEvents
	{
		Effect _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="EffectEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public EffectEvents(Effect This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Update
		/// </summary>
		public IObservable<EffectUpdateEventArgs> Update
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<EffectUpdateEventArgs>, EffectUpdateEventArgs>(
					h => _this.Update += h,
					h => _this.Update -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
