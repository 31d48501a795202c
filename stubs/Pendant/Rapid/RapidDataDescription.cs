// Stand-in for the pendant's application framework: the program-data editor's description of RAPID data (Dcl.Rapid), built into the controller assembly.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Dcl.Rapid
{
    public enum SymbolType
    {
        /// <summary>An atomic type (num, bool, string).</summary>
        Value,
        Record
    }

    public class RapidDataType
    {
        internal RapidDataType(string name, SymbolType symbolType)
        {
            Name = name;
            SymbolType = symbolType;
        }

        public string Name { get; private set; }

        public SymbolType SymbolType { get; private set; }
    }

    /// <summary>A node of a datum's type tree: component name, type and the datum's value there.</summary>
    public class RapidDataDefinition
    {
        private RapidDataDefinition(string name, string value, RapidDataType type, RapidDataDefinition[] components)
        {
            Name = name;
            Value = value;
            BaseDataType = type;
            Components = components;
        }

        public string Name { get; private set; }

        /// <summary>Value text of this node (literal text; integral nums without decimals).</summary>
        public string Value { get; private set; }

        public RapidDataType BaseDataType { get; private set; }

        public RapidDataDefinition[] Components { get; private set; }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>Builds the tree for a value node of a type (called under the controller lock). Arrays are leaves.</summary>
        internal static RapidDataDefinition Create(ControllerState state, string name, string type, bool isArray, object node)
        {
            StateRecord rec;
            List<RapidDataDefinition> components = new List<RapidDataDefinition>();
            SymbolType kind = SymbolType.Value;
            if (!isArray && state.Records.TryGetValue(type, out rec))
            {
                kind = SymbolType.Record;
                List<object> values = (List<object>)node;
                for (int i = 0; i < rec.Names.Count; i++)
                {
                    components.Add(Create(state, rec.Names[i], rec.Types[i], false, values[i]));
                }
            }
            return new RapidDataDefinition(name, ControllerState.Format(node), new RapidDataType(type, kind), components.ToArray());
        }
    }

    /// <summary>Identifies a RAPID datum for the program-data editor.</summary>
    public class RapidDataInfo
    {
        /// <summary>The datum <paramref name="name"/> of a task; a GeneralException if the task has none.</summary>
        public RapidDataInfo(string task, string name)
        {
            ControllerState state = ControllerState.Instance;
            lock (state.Lock)
            {
                Datum = state.FindDatum(new string[] { task, name });
            }
        }

        public string DataType
        {
            get { return Datum.Type; }
        }

        internal StateDatum Datum { get; private set; }
    }

    public class RapidDataBrowser : IDisposable
    {
        public string ReadCurrentValue(RapidDataInfo rdi)
        {
            ControllerState state = ControllerState.Instance;
            lock (state.Lock)
            {
                return state.Read(rdi.Datum);
            }
        }

        public void Dispose()
        {
        }
    }
}
