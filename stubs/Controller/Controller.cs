// Stand-in for the robot controller's SDK: the connection to the controller (Controllers namespace).
using System;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers
{
    public enum ControllerOperatingMode
    {
        Auto,
        Manual
    }

    public class OperatingModeChangedEventArgs : EventArgs
    {
    }

    public delegate void OperatingModeChangedEventHandler(object sender, OperatingModeChangedEventArgs e);

    /// <summary>Thrown when the user lacks the grant for an operation.</summary>
    public class UasRejectException : GeneralException
    {
        public UasRejectException(string message) : base(message) { }
    }

    /// <summary>
    /// A connection to the one in-process controller: every instance shares the same state.
    /// </summary>
    public class Controller : IDisposable
    {
        private readonly ControllerState _state;
        private readonly Rapid _rapid;
        private readonly IOSystem _ioSystem;
        private readonly ConfigurationDatabase _configuration;

        public Controller()
        {
            _state = ControllerState.Instance;
            _rapid = new Rapid(_state);
            _ioSystem = new IOSystem(_state);
            _configuration = new ConfigurationDatabase(_state);
            lock (_state.Lock)
            {
                _state.Controllers.Add(this);
            }
        }

        public event OperatingModeChangedEventHandler OperatingModeChanged;

        public Rapid Rapid
        {
            get { return _rapid; }
        }

        public IOSystem IOSystem
        {
            get { return _ioSystem; }
        }

        public ConfigurationDatabase Configuration
        {
            get { return _configuration; }
        }

        /// <summary>A new object on every read (callers dispose it).</summary>
        public MotionSystem MotionSystem
        {
            get { return new MotionSystem(_state); }
        }

        public ControllerOperatingMode OperatingMode
        {
            get
            {
                lock (_state.Lock)
                {
                    return _state.OperatingMode;
                }
            }
        }

        public bool IsOptionPresent(string option)
        {
            lock (_state.Lock)
            {
                return _state.Options.Contains(option);
            }
        }

        /// <summary>Stand-in extra (console and tests): turns the mode key; raises OperatingModeChanged on every live Controller.</summary>
        public void SetOperatingMode(ControllerOperatingMode mode)
        {
            Controller[] controllers;
            lock (_state.Lock)
            {
                _state.OperatingMode = mode;
                controllers = _state.Controllers.ToArray();
            }
            OperatingModeChangedEventArgs e = new OperatingModeChangedEventArgs();
            foreach (Controller c in controllers)
            {
                OperatingModeChangedEventHandler handler = c.OperatingModeChanged;
                if (handler != null)
                {
                    handler(c, e);
                }
            }
        }

        /// <summary>Stand-in extra (console and tests): starts or stops a RAPID task; raises ExecutionStateChanged on every live Task of it.</summary>
        public void SetExecutionState(string task, ExecutionState state)
        {
            Task[] handles;
            lock (_state.Lock)
            {
                StateTask t = _state.FindTask(task);
                t.Execution = state;
                handles = t.Handles.ToArray();
            }
            ExecutionStateChangedEventArgs e = new ExecutionStateChangedEventArgs(state);
            foreach (Task h in handles)
            {
                h.OnExecutionStateChanged(e);
            }
        }

        public void Dispose()
        {
            lock (_state.Lock)
            {
                _state.Controllers.Remove(this);
            }
        }
    }
}
