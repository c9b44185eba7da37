// Stand-in for Android.Media.Audiofx (Mono.Android, not served here): the audio effects and the events 004 observes.
using System;

namespace Android.Media.Audiofx
{
    public class AudioEffect
    {
        public class ControlStatusChangeEventArgs : EventArgs
        {
            public ControlStatusChangeEventArgs(bool controlGranted) { ControlGranted = controlGranted; }
            public bool ControlGranted { get; }
        }

        public class EnableStatusChangeEventArgs : EventArgs
        {
            public EnableStatusChangeEventArgs(bool enabled) { Enabled = enabled; }
            public bool Enabled { get; }
        }

        public class ParameterEventArgs : EventArgs
        {
            public ParameterEventArgs(int param, int value) { Param = param; Value = value; }
            public int Param { get; }
            public int Value { get; }
        }

        public event EventHandler<ControlStatusChangeEventArgs> ControlStatus;
        public event EventHandler<EnableStatusChangeEventArgs> EnableStatus;

        public bool Enabled { get; private set; }

        /// <summary>
        /// Android's SetEnabled returns a status code, but this stub returns nothing.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            Enabled = enabled;
            EnableStatus?.Invoke(this, new EnableStatusChangeEventArgs(enabled));
        }

        /// <summary>
        /// RaiseControlStatus has no counterpart on Android, where the platform raises
        /// ControlStatus when the app gains or loses control of the effect.
        /// </summary>
        public void RaiseControlStatus(bool controlGranted) => ControlStatus?.Invoke(this, new ControlStatusChangeEventArgs(controlGranted));
    }

    public class BassBoost : AudioEffect
    {
        public class ParameterChangeEventArgs : ParameterEventArgs { public ParameterChangeEventArgs(int param, int value) : base(param, value) { } }
        public event EventHandler<ParameterChangeEventArgs> Parameter;
        public void RaiseParameter(int param, int value) => Parameter?.Invoke(this, new ParameterChangeEventArgs(param, value));
    }

    public class EnvironmentalReverb : AudioEffect
    {
        public class ParameterChangeEventArgs : ParameterEventArgs { public ParameterChangeEventArgs(int param, int value) : base(param, value) { } }
        public event EventHandler<ParameterChangeEventArgs> Parameter;
        public void RaiseParameter(int param, int value) => Parameter?.Invoke(this, new ParameterChangeEventArgs(param, value));
    }

    public class Equalizer : AudioEffect
    {
        public class ParameterChangeEventArgs : ParameterEventArgs { public ParameterChangeEventArgs(int param, int value) : base(param, value) { } }
        public event EventHandler<ParameterChangeEventArgs> Parameter;
        public void RaiseParameter(int param, int value) => Parameter?.Invoke(this, new ParameterChangeEventArgs(param, value));
    }

    public class PresetReverb : AudioEffect
    {
        public class ParameterChangeEventArgs : ParameterEventArgs { public ParameterChangeEventArgs(int param, int value) : base(param, value) { } }
        public event EventHandler<ParameterChangeEventArgs> Parameter;
        public void RaiseParameter(int param, int value) => Parameter?.Invoke(this, new ParameterChangeEventArgs(param, value));
    }

    public class Virtualizer : AudioEffect
    {
        public class ParameterChangeEventArgs : ParameterEventArgs { public ParameterChangeEventArgs(int param, int value) : base(param, value) { } }
        public event EventHandler<ParameterChangeEventArgs> Parameter;
        public void RaiseParameter(int param, int value) => Parameter?.Invoke(this, new ParameterChangeEventArgs(param, value));
    }
}
