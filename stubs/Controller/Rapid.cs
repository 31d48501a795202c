// Stand-in for the robot controller's SDK: the RAPID domain (tasks, data handles, symbol search).
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public enum ExecutionState
    {
        Running,
        Stopped
    }

    public class ExecutionStateChangedEventArgs : EventArgs
    {
        internal ExecutionStateChangedEventArgs(ExecutionState state)
        {
            ExecutionState = state;
        }

        public ExecutionState ExecutionState { get; private set; }
    }

    public delegate void ExecutionStateChangedEventHandler(object sender, ExecutionStateChangedEventArgs e);

    public class DataValueChangedEventArgs : EventArgs
    {
    }

    public delegate void DataValueChangedEventHandler(object sender, DataValueChangedEventArgs e);

    [Flags]
    public enum SymbolTypes
    {
        Constant = 1,
        Variable = 2,
        PersistentVariable = 4
    }

    public enum SymbolSearchMethod
    {
        Block
    }

    /// <summary>
    /// What a symbol search looks for. The stand-in's data are all global persistents of task modules and
    /// its only caller asks for every kind, so the settings are accepted as given.
    /// </summary>
    public class RapidSymbolSearchProperties
    {
        public SymbolSearchMethod SearchMethod { get; set; }

        public SymbolTypes SymbolType { get; set; }

        public bool GlobalRapidSymbol { get; set; }

        public bool LocalRapidSymbol { get; set; }

        public bool IsInUse { get; set; }

        public bool Recursive { get; set; }

        public static RapidSymbolSearchProperties CreateDefault()
        {
            return new RapidSymbolSearchProperties();
        }
    }

    /// <summary>A datum found by a symbol search; Scope is {"RAPID", task, module, name}.</summary>
    public class RapidSymbol : IDisposable
    {
        internal RapidSymbol(StateDatum datum)
        {
            Name = datum.Name;
            Scope = new string[] { "RAPID", datum.Task, datum.Module, datum.Name };
        }

        public string Name { get; private set; }

        public string[] Scope { get; private set; }

        public void Dispose()
        {
        }
    }

    public class Rapid
    {
        private readonly ControllerState _state;

        internal Rapid(ControllerState state)
        {
            _state = state;
        }

        /// <summary>Opens a datum: {name}, {task, name} ("task/#SYS" for its system modules), {task, module, name} or a symbol's Scope.</summary>
        public RapidData GetRapidData(params string[] path)
        {
            lock (_state.Lock)
            {
                return new RapidData(_state, _state.FindDatum(path));
            }
        }

        public Task GetTask(string name)
        {
            lock (_state.Lock)
            {
                return new Task(_state, _state.FindTask(name));
            }
        }

        public Task[] GetTasks()
        {
            lock (_state.Lock)
            {
                return _state.Tasks.ConvertAll(t => new Task(_state, t)).ToArray();
            }
        }
    }

    public class Task : IDisposable
    {
        private readonly ControllerState _state;
        private readonly StateTask _task;

        internal Task(ControllerState state, StateTask task)
        {
            _state = state;
            _task = task;
            _task.Handles.Add(this);
        }

        public event ExecutionStateChangedEventHandler ExecutionStateChanged;

        public string Name
        {
            get { return _task.Name; }
        }

        public ExecutionState ExecutionState
        {
            get
            {
                lock (_state.Lock)
                {
                    return _task.Execution;
                }
            }
        }

        /// <summary>The data of this task of the given data type; name "" means every name. Empty when none match.</summary>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties sp, string dataType, string name)
        {
            List<RapidSymbol> found = new List<RapidSymbol>();
            lock (_state.Lock)
            {
                foreach (StateDatum d in _state.Data)
                {
                    if (ControllerState.Same(d.Task, _task.Name) && ControllerState.Same(d.Type, dataType)
                        && (string.IsNullOrEmpty(name) || ControllerState.Same(d.Name, name)))
                    {
                        found.Add(new RapidSymbol(d));
                    }
                }
            }
            return found.ToArray();
        }

        internal void OnExecutionStateChanged(ExecutionStateChangedEventArgs e)
        {
            ExecutionStateChangedEventHandler handler = ExecutionStateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Dispose()
        {
            lock (_state.Lock)
            {
                _task.Handles.Remove(this);
            }
        }
    }

    /// <summary>
    /// An open RAPID datum. Reads and writes go to the controller; every write (whole or item) raises
    /// ValueChanged on every open handle of the datum.
    /// </summary>
    public class RapidData : IDisposable
    {
        public enum ValueType
        {
            Value
        }

        private readonly ControllerState _state;
        private readonly StateDatum _datum;

        internal RapidData(ControllerState state, StateDatum datum)
        {
            _state = state;
            _datum = datum;
            lock (_state.Lock)
            {
                _datum.Handles.Add(this);
            }
        }

        /// <summary>Opens the datum that a program-data editor entry describes.</summary>
        public RapidData(RapidDataInfo rdi) : this(ControllerState.Instance, rdi.Datum)
        {
        }

        public event DataValueChangedEventHandler ValueChanged;

        public bool IsArray
        {
            get { return _datum.Dims.Length > 0; }
        }

        /// <summary>A new value object on every read (Num, Bool, Pos or the literal of another type); setting it writes.</summary>
        public IRapidData Value
        {
            get
            {
                lock (_state.Lock)
                {
                    return _state.Snapshot(_datum, null);
                }
            }
            set
            {
                Write(value, null);
            }
        }

        /// <summary>One array item by 1-based indices: a Num for num arrays, a Bool for bool arrays.</summary>
        public IRapidData ReadItem(int[] indices)
        {
            lock (_state.Lock)
            {
                return _state.Snapshot(_datum, indices);
            }
        }

        public void WriteItem(IRapidData data, int[] indices)
        {
            Write(data, indices);
        }

        /// <summary>The datum's value text.</summary>
        public string Read(ValueType valueType)
        {
            lock (_state.Lock)
            {
                return _state.Read(_datum);
            }
        }

        /// <summary>The datum's type tree, each node carrying this datum's current component value.</summary>
        public RapidDataDefinition GetDataTypeDefinition()
        {
            lock (_state.Lock)
            {
                return RapidDataDefinition.Create(_state, _datum.Name, _datum.Type, _datum.Dims.Length > 0, _datum.Value);
            }
        }

        private void Write(IRapidData data, int[] indices)
        {
            string literal = data.ToString();
            RapidData[] handles;
            lock (_state.Lock)
            {
                handles = _state.Write(_datum, indices, literal);
            }
            DataValueChangedEventArgs e = new DataValueChangedEventArgs();
            foreach (RapidData rd in handles)
            {
                DataValueChangedEventHandler handler = rd.ValueChanged;
                if (handler != null)
                {
                    handler(rd, e);
                }
            }
        }

        public void Dispose()
        {
            lock (_state.Lock)
            {
                _datum.Handles.Remove(this);
            }
        }
    }
}
