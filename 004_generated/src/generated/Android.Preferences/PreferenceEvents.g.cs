using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Preferences
{
	/// <summary>
	/// Events for Android.Preferences.Preference
	/// </summary>
	public partial class PreferenceEvents
	{
		Preference _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="PreferenceEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public PreferenceEvents(Preference This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when PreferenceChange
		/// </summary>
		public IObservable<Preference.PreferenceChangeEventArgs> PreferenceChange
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<Preference.PreferenceChangeEventArgs>, Preference.PreferenceChangeEventArgs>(
					h => _this.PreferenceChange += h,
					h => _this.PreferenceChange -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Preference Click
		/// </summary>
		public IObservable<Preference.PreferenceClickEventArgs> PreferenceClick
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<Preference.PreferenceClickEventArgs>, Preference.PreferenceClickEventArgs>(
					h => _this.PreferenceClick += h,
					h => _this.PreferenceClick -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
