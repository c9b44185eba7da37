using System;
using Android.Runtime;
using JNI = Android.Runtime.JNIEnv;
using System.Reactive.Linq;
namespace Android.Speech
{
	/// <summary>
	/// Events for Android.Speech.SpeechRecognizer
	/// </summary>
	public partial class SpeechRecognizerEvents
	{
		SpeechRecognizer _this;

		/// <summary>
		/// Initializes a new instance of the <see cref="SpeechRecognizerEvents"/> class.
		/// </summary>
		/// <param name="This">The object that has events.</param>
		public SpeechRecognizerEvents(SpeechRecognizer This)
		{
			_this = This;
		}

		/// <summary>
		/// Occurs when Beginning Of Speech
		/// </summary>
		public IObservable<EventArgs> BeginningOfSpeech
		{
			get
			{
				return Observable.FromEventPattern<EventHandler, EventArgs>(
					h => _this.BeginningOfSpeech += h,
					h => _this.BeginningOfSpeech -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Buffer Received
		/// </summary>
		public IObservable<BufferReceivedEventArgs> BufferReceived
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<BufferReceivedEventArgs>, BufferReceivedEventArgs>(
					h => _this.BufferReceived += h,
					h => _this.BufferReceived -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when End Of Speech
		/// </summary>
		public IObservable<EventArgs> EndOfSpeech
		{
			get
			{
				return Observable.FromEventPattern<EventHandler, EventArgs>(
					h => _this.EndOfSpeech += h,
					h => _this.EndOfSpeech -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Error
		/// </summary>
		public IObservable<ErrorEventArgs> Error
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<ErrorEventArgs>, ErrorEventArgs>(
					h => _this.Error += h,
					h => _this.Error -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Event
		/// </summary>
		public IObservable<EventEventArgs> Event
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<EventEventArgs>, EventEventArgs>(
					h => _this.Event += h,
					h => _this.Event -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Partial Results
		/// </summary>
		public IObservable<PartialResultsEventArgs> PartialResults
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<PartialResultsEventArgs>, PartialResultsEventArgs>(
					h => _this.PartialResults += h,
					h => _this.PartialResults -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Ready For Speech
		/// </summary>
		public IObservable<ReadyForSpeechEventArgs> ReadyForSpeech
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<ReadyForSpeechEventArgs>, ReadyForSpeechEventArgs>(
					h => _this.ReadyForSpeech += h,
					h => _this.ReadyForSpeech -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Results
		/// </summary>
		public IObservable<ResultsEventArgs> Results
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<ResultsEventArgs>, ResultsEventArgs>(
					h => _this.Results += h,
					h => _this.Results -= h
				).Select(x => x.EventArgs);
			}
		}
		/// <summary>
		/// Occurs when Rms Changed
		/// </summary>
		public IObservable<RmsChangedEventArgs> RmsChanged
		{
			get
			{
				return Observable.FromEventPattern<EventHandler<RmsChangedEventArgs>, RmsChangedEventArgs>(
					h => _this.RmsChanged += h,
					h => _this.RmsChanged -= h
				).Select(x => x.EventArgs);
			}
		}
	}
}
