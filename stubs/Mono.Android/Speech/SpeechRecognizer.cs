// Stand-in for Android.Speech.SpeechRecognizer (Mono.Android, not served here): the events 004 observes,
// each raised by a RaiseX method.
using System;
using Android.OS;

namespace Android.Speech
{
    public class BufferReceivedEventArgs : EventArgs { public BufferReceivedEventArgs(byte[] buffer) { Buffer = buffer; } public byte[] Buffer { get; } }
    public class ErrorEventArgs : EventArgs { public ErrorEventArgs(int error) { Error = error; } public int Error { get; } }
    public class EventEventArgs : EventArgs
    {
        public EventEventArgs(int eventType, Bundle @params) { EventType = eventType; Params = @params; }
        public int EventType { get; }
        public Bundle Params { get; }
    }
    public class PartialResultsEventArgs : EventArgs { public PartialResultsEventArgs(Bundle partialResults) { PartialResults = partialResults; } public Bundle PartialResults { get; } }
    public class ReadyForSpeechEventArgs : EventArgs { public ReadyForSpeechEventArgs(Bundle @params) { Params = @params; } public Bundle Params { get; } }
    public class ResultsEventArgs : EventArgs { public ResultsEventArgs(Bundle results) { Results = results; } public Bundle Results { get; } }
    public class RmsChangedEventArgs : EventArgs { public RmsChangedEventArgs(float rmsdB) { RmsdB = rmsdB; } public float RmsdB { get; } }

    public class SpeechRecognizer
    {
        public event EventHandler BeginningOfSpeech;
        public event EventHandler<BufferReceivedEventArgs> BufferReceived;
        public event EventHandler EndOfSpeech;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<EventEventArgs> Event;
        public event EventHandler<PartialResultsEventArgs> PartialResults;
        public event EventHandler<ReadyForSpeechEventArgs> ReadyForSpeech;
        public event EventHandler<ResultsEventArgs> Results;
        public event EventHandler<RmsChangedEventArgs> RmsChanged;

        /// <summary>
        /// In this stub only these RaiseX methods fire the events, while on Android the recognition
        /// service raises them after StartListening.
        /// </summary>
        public void RaiseBeginningOfSpeech() => BeginningOfSpeech?.Invoke(this, EventArgs.Empty);
        public void RaiseBufferReceived(byte[] buffer) => BufferReceived?.Invoke(this, new BufferReceivedEventArgs(buffer));
        public void RaiseEndOfSpeech() => EndOfSpeech?.Invoke(this, EventArgs.Empty);
        public void RaiseError(int error) => Error?.Invoke(this, new ErrorEventArgs(error));
        public void RaiseEvent(int eventType, Bundle @params) => Event?.Invoke(this, new EventEventArgs(eventType, @params));
        public void RaisePartialResults(Bundle partialResults) => PartialResults?.Invoke(this, new PartialResultsEventArgs(partialResults));
        public void RaiseReadyForSpeech(Bundle @params) => ReadyForSpeech?.Invoke(this, new ReadyForSpeechEventArgs(@params));
        public void RaiseResults(Bundle results) => Results?.Invoke(this, new ResultsEventArgs(results));
        public void RaiseRmsChanged(float rmsdB) => RmsChanged?.Invoke(this, new RmsChangedEventArgs(rmsdB));
    }
}
