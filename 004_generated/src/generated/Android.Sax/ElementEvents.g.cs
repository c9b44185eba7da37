using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Sax
{
	/// <summary>
	/// Events for Android.Sax.Element
	/// </summary>
	public partial class ElementEvents
	{
		Element _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="ElementEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public ElementEvents(Element This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when End Element
		/// </summary>
		public IObservable<EventArgs> EndElement
		{
			get
			{
				return Observable.FromEventPattern<EventHandler, EventArgs>(
					h => _this.EndElement += h,
					h => _this.EndElement -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when End Text Element
		/// </summary>
		public IObservable<EndTextElementEventArgs> EndTextElement
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<EndTextElementEventArgs>, EndTextElementEventArgs>(
					h => _this.EndTextElement += h,
					h => _this.EndTextElement -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Start Element
		/// </summary>
		public IObservable<StartElementEventArgs> StartElement
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<StartElementEventArgs>, StartElementEventArgs>(
					h => _this.StartElement += h,
					h => _this.StartElement -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
