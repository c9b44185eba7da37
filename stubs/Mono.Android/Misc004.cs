// Stand-in for Android.Preferences.Preference, Android.Renderscripts.Allocation and Android.Sax.Element
// (Mono.Android, not served here): the events 004 observes, each raised by a RaiseX method.
using System;
using System.Collections.Generic;

namespace Android.Preferences
{
    public class Preference
    {
        public class PreferenceChangeEventArgs : EventArgs
        {
            public PreferenceChangeEventArgs(Preference preference, object newValue) { Preference = preference; NewValue = newValue; }
            public Preference Preference { get; }
            public object NewValue { get; }
            public bool Handled { get; set; }
        }

        public class PreferenceClickEventArgs : EventArgs
        {
            public PreferenceClickEventArgs(Preference preference) { Preference = preference; }
            public Preference Preference { get; }
            public bool Handled { get; set; }
        }

        public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;
        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

        /// <summary>
        /// This stub never reads Handled, while on Android the change listener's answer decides
        /// whether the preference keeps the new value.
        /// </summary>
        public void RaisePreferenceChange(object newValue) => PreferenceChange?.Invoke(this, new PreferenceChangeEventArgs(this, newValue));
        public void RaisePreferenceClick() => PreferenceClick?.Invoke(this, new PreferenceClickEventArgs(this));
    }
}

namespace Android.Renderscripts
{
    public class Allocation
    {
        public class BufferAvailableEventArgs : EventArgs
        {
            public BufferAvailableEventArgs(Allocation a) { A = a; }
            public Allocation A { get; }
        }

        public event EventHandler<BufferAvailableEventArgs> BufferAvailable;
        public void RaiseBufferAvailable() => BufferAvailable?.Invoke(this, new BufferAvailableEventArgs(this));
    }
}

namespace Android.Sax
{
    public class StartElementEventArgs : EventArgs
    {
        public StartElementEventArgs(IReadOnlyDictionary<string, string> attributes) { Attributes = attributes; }
        public IReadOnlyDictionary<string, string> Attributes { get; }
    }

    public class EndTextElementEventArgs : EventArgs
    {
        public EndTextElementEventArgs(string body) { Body = body; }
        public string Body { get; }
    }

    public class Element
    {
        public event EventHandler EndElement;
        public event EventHandler<EndTextElementEventArgs> EndTextElement;
        public event EventHandler<StartElementEventArgs> StartElement;

        public void RaiseStartElement(IReadOnlyDictionary<string, string> attributes) => StartElement?.Invoke(this, new StartElementEventArgs(attributes));
        public void RaiseEndTextElement(string body) => EndTextElement?.Invoke(this, new EndTextElementEventArgs(body));
        public void RaiseEndElement() => EndElement?.Invoke(this, EventArgs.Empty);
    }
}
