// Stand-in for the robot controller's SDK: the I/O system and its signals.
using System;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
    public class IOSystem
    {
        private readonly ControllerState _state;

        internal IOSystem(ControllerState state)
        {
            _state = state;
        }

        /// <summary>A new Signal object per call (a DigitalSignal for DI/DO); the caller disposes it.</summary>
        public Signal GetSignal(string name)
        {
            lock (_state.Lock)
            {
                StateSignal signal = _state.FindSignal(name);
                return signal.IsDigital ? new DigitalSignal(_state, signal) : new Signal(_state, signal);
            }
        }
    }

    public delegate void SignalChangedEventHandler(object sender, SignalChangedEventArgs e);

    public class SignalChangedEventArgs : EventArgs
    {
        internal SignalChangedEventArgs(SignalState state)
        {
            NewSignalState = state;
        }

        public SignalState NewSignalState { get; private set; }
    }

    public class SignalState
    {
        internal SignalState(float value)
        {
            Value = value;
        }

        public float Value { get; private set; }
    }

    /// <summary>An open signal. Every write raises Changed on every open Signal object of that name, each as sender.</summary>
    public class Signal : IDisposable
    {
        public enum SigVal
        {
            Zero = 0,
            One = 1
        }

        private readonly ControllerState _state;
        private readonly StateSignal _signal;

        internal Signal(ControllerState state, StateSignal signal)
        {
            _state = state;
            _signal = signal;
            _signal.Handles.Add(this);
        }

        public event SignalChangedEventHandler Changed;

        public string Name
        {
            get { return _signal.Name; }
        }

        public double SignalValue
        {
            get
            {
                lock (_state.Lock)
                {
                    return _signal.Value;
                }
            }
            set
            {
                Signal[] handles;
                lock (_state.Lock)
                {
                    _signal.Value = value;
                    handles = _signal.Handles.ToArray();
                }
                SignalChangedEventArgs e = new SignalChangedEventArgs(new SignalState((float)value));
                foreach (Signal s in handles)
                {
                    SignalChangedEventHandler handler = s.Changed;
                    if (handler != null)
                    {
                        handler(s, e);
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (_state.Lock)
            {
                _signal.Handles.Remove(this);
            }
        }
    }

    public class DigitalSignal : Signal
    {
        internal DigitalSignal(ControllerState state, StateSignal signal) : base(state, signal)
        {
        }

        public int Get()
        {
            return (int)SignalValue;
        }
    }
}
