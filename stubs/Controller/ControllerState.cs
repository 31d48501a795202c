// Stand-in for the robot controller's SDK: the controller itself, i.e. its state (RAPID tasks, data, record types, I/O signals, configuration, mechanical units, options, operating mode), read once per process from controller.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers
{
    internal sealed class StateTask
    {
        public string Name;
        public ExecutionState Execution;
        public readonly List<Task> Handles = new List<Task>();
    }

    internal sealed class StateRecord
    {
        public string Name;
        public readonly List<string> Names = new List<string>();
        public readonly List<string> Types = new List<string>();
    }

    /// <summary>A RAPID datum. Its value is a tree: an atom is its literal text, a record or array a List of nodes.</summary>
    internal sealed class StateDatum
    {
        public string Task;
        public string Module;
        public bool SystemModule;
        public string Name;
        public string Type;
        public int[] Dims;
        public object Value;
        public readonly List<RapidData> Handles = new List<RapidData>();
    }

    internal sealed class StateSignal
    {
        public string Name;
        public string Kind;
        public double Value;
        public readonly List<Signal> Handles = new List<Signal>();

        public bool IsDigital
        {
            get { return Kind == "DI" || Kind == "DO"; }
        }
    }

    /// <summary>
    /// The one controller of the process. Every member is used under <see cref="Lock"/>; events are raised
    /// by the callers after they released it.
    /// </summary>
    internal sealed class ControllerState
    {
        private static readonly object LoadLock = new object();
        private static ControllerState _instance;

        public readonly object Lock = new object();
        public readonly List<StateTask> Tasks = new List<StateTask>();
        public readonly List<StateDatum> Data = new List<StateDatum>();
        public readonly Dictionary<string, StateRecord> Records = new Dictionary<string, StateRecord>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, StateSignal> Signals = new Dictionary<string, StateSignal>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, string> Config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string[]> MechanicalUnits = new List<string[]>();
        public readonly HashSet<string> Options = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Controller> Controllers = new List<Controller>();
        public ControllerOperatingMode OperatingMode;

        public static ControllerState Instance
        {
            get
            {
                lock (LoadLock)
                {
                    if (_instance == null)
                    {
                        string file = Environment.GetEnvironmentVariable("ARC_CONTROLLER");
                        if (string.IsNullOrEmpty(file))
                        {
                            file = Path.Combine(Path.GetDirectoryName(typeof(ControllerState).Assembly.Location), "controller.xml");
                        }
                        try
                        {
                            _instance = new ControllerState(file);
                        }
                        catch (Exception ex)
                        {
                            throw new GeneralException("Controller state file " + file + ": " + ex.Message, ex);
                        }
                    }
                    return _instance;
                }
            }
        }

        public static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        #region Loading

        private ControllerState(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement root = doc.DocumentElement;
            OperatingMode = (ControllerOperatingMode)Enum.Parse(typeof(ControllerOperatingMode), Attr(root, "mode"), true);
            foreach (XmlElement e in root.SelectNodes("record"))
            {
                StateRecord rec = new StateRecord();
                rec.Name = Attr(e, "name");
                string like = e.GetAttribute("like");
                if (like != "")
                {
                    rec.Names.AddRange(Records[like].Names);
                    rec.Types.AddRange(Records[like].Types);
                }
                foreach (XmlElement c in e.SelectNodes("component"))
                {
                    rec.Names.Add(Attr(c, "name"));
                    rec.Types.Add(Attr(c, "type"));
                }
                Records.Add(rec.Name, rec);
            }
            foreach (XmlElement e in root.ChildNodes.Elements())
            {
                switch (e.Name)
                {
                    case "option":
                        Options.Add(Attr(e, "name"));
                        break;
                    case "task":
                        LoadTask(e);
                        break;
                    case "mechunit":
                        MechanicalUnits.Add(new string[] { Attr(e, "name"), Attr(e, "task") });
                        break;
                    case "signal":
                        StateSignal s = new StateSignal();
                        s.Name = Attr(e, "name");
                        s.Kind = Attr(e, "kind").ToUpperInvariant();
                        s.Value = double.Parse(Attr(e, "value"), CultureInfo.InvariantCulture);
                        Signals.Add(s.Name, s);
                        break;
                    case "config":
                        foreach (XmlElement inst in e.ChildNodes.Elements())
                        {
                            foreach (XmlAttribute a in inst.Attributes)
                            {
                                if (a.Name != "name")
                                {
                                    Config.Add(ConfigKey(Attr(e, "domain"), inst.Name, Attr(inst, "name"), a.Name), a.Value);
                                }
                            }
                        }
                        break;
                }
            }
        }

        private void LoadTask(XmlElement e)
        {
            StateTask task = new StateTask();
            task.Name = Attr(e, "name");
            task.Execution = (ExecutionState)Enum.Parse(typeof(ExecutionState), Attr(e, "execution"), true);
            Tasks.Add(task);
            foreach (XmlElement m in e.SelectNodes("module"))
            {
                foreach (XmlElement d in m.SelectNodes("data"))
                {
                    StateDatum datum = new StateDatum();
                    datum.Task = task.Name;
                    datum.Module = Attr(m, "name");
                    datum.SystemModule = m.GetAttribute("system") == "true";
                    datum.Name = Attr(d, "name");
                    datum.Type = Attr(d, "type");
                    datum.Dims = new int[0];
                    if (d.HasAttribute("dims"))
                    {
                        datum.Dims = Array.ConvertAll(d.GetAttribute("dims").Split(','), int.Parse);
                    }
                    string text = d.HasAttribute("value") ? d.GetAttribute("value") : d.InnerText;
                    try
                    {
                        datum.Value = Check(datum.Type, datum.Dims, 0, Parse(text));
                    }
                    catch (GeneralException ex)
                    {
                        throw new GeneralException(task.Name + "/" + datum.Name + ": " + ex.Message, ex);
                    }
                    Data.Add(datum);
                }
            }
        }

        private static string Attr(XmlElement e, string name)
        {
            if (!e.HasAttribute(name))
            {
                throw new GeneralException("Controller state: <" + e.Name + "> lacks the attribute '" + name + "'");
            }
            return e.GetAttribute(name);
        }

        #endregion

        #region Lookup

        public static string ConfigKey(string domain, string type, string instance, string attribute)
        {
            return domain + "/" + type + "/" + instance + "/" + attribute;
        }

        public StateTask FindTask(string name)
        {
            foreach (StateTask t in Tasks)
            {
                if (Same(t.Name, name))
                {
                    return t;
                }
            }
            throw new GeneralException("RAPID task '" + name + "' does not exist");
        }

        /// <summary>
        /// Path forms: {name} (searched in every task), {task, name}, {task, module, name}, each optionally
        /// preceded by "RAPID" (a symbol's Scope). A task written "T/#SYS" limits the search to its system modules.
        /// </summary>
        public StateDatum FindDatum(string[] path)
        {
            int first = path[0] == "RAPID" ? 1 : 0;
            int count = path.Length - first;
            string task = count > 1 ? path[first] : null;
            string module = count > 2 ? path[first + 1] : null;
            string name = path[path.Length - 1];
            bool systemOnly = false;
            if (task != null && task.EndsWith("/#SYS", StringComparison.OrdinalIgnoreCase))
            {
                task = task.Substring(0, task.Length - 5);
                systemOnly = true;
            }
            foreach (StateDatum d in Data)
            {
                if ((task == null || Same(d.Task, task)) && (module == null || Same(d.Module, module))
                    && (!systemOnly || d.SystemModule) && Same(d.Name, name))
                {
                    return d;
                }
            }
            throw new GeneralException("RAPID symbol '" + string.Join("/", path) + "' not found");
        }

        public StateSignal FindSignal(string name)
        {
            StateSignal s;
            if (!Signals.TryGetValue(name, out s))
            {
                throw new GeneralException("I/O signal '" + name + "' does not exist");
            }
            return s;
        }

        #endregion

        #region Values

        public string Read(StateDatum d)
        {
            return Format(d.Value);
        }

        /// <summary>The value object of a datum or item: Num, Bool, Pos, or a RapidValue for any other type.</summary>
        public IRapidData Snapshot(StateDatum d, int[] indices)
        {
            object node = Item(d, indices);
            bool item = indices != null;
            if (item || d.Dims.Length == 0)
            {
                if (Same(d.Type, "num"))
                {
                    return new Num(double.Parse((string)node, CultureInfo.InvariantCulture));
                }
                if (Same(d.Type, "bool"))
                {
                    return new Bool((string)node == "TRUE");
                }
                if (Same(d.Type, "pos"))
                {
                    Pos p = new Pos();
                    p.FillFromString(Format(node));
                    return p;
                }
            }
            return new RapidValue(this, d.Type, item ? new int[0] : d.Dims, Format(node));
        }

        /// <summary>Writes a literal to a datum or, with indices, to one array item; returns the handles to notify.</summary>
        public RapidData[] Write(StateDatum d, int[] indices, string literal)
        {
            if (indices == null)
            {
                d.Value = Check(d.Type, d.Dims, 0, Parse(literal));
            }
            else
            {
                object node = d.Value;
                for (int i = 0; i < indices.Length - 1; i++)
                {
                    node = ((List<object>)node)[indices[i] - 1];
                }
                ((List<object>)node)[indices[indices.Length - 1] - 1] = Check(d.Type, d.Dims, d.Dims.Length, Parse(literal));
            }
            return d.Handles.ToArray();
        }

        private object Item(StateDatum d, int[] indices)
        {
            object node = d.Value;
            if (indices != null)
            {
                foreach (int i in indices)
                {
                    node = ((List<object>)node)[i - 1];
                }
            }
            return node;
        }

        /// <summary>Parses RAPID literal text into a tree (atoms as text, brackets as lists).</summary>
        public static object Parse(string text)
        {
            int p = 0;
            object node = ParseNode(text, ref p);
            SkipBlanks(text, ref p);
            if (p != text.Length)
            {
                throw new GeneralException("Invalid RAPID literal '" + text + "'");
            }
            return node;
        }

        private static object ParseNode(string s, ref int p)
        {
            SkipBlanks(s, ref p);
            int start = p;
            if (p < s.Length && s[p] == '[')
            {
                List<object> list = new List<object>();
                p++;
                while (true)
                {
                    list.Add(ParseNode(s, ref p));
                    SkipBlanks(s, ref p);
                    if (p < s.Length && s[p] == ',')
                    {
                        p++;
                    }
                    else if (p < s.Length && s[p] == ']')
                    {
                        p++;
                        return list;
                    }
                    else
                    {
                        throw new GeneralException("Invalid RAPID literal '" + s + "'");
                    }
                }
            }
            if (p < s.Length && s[p] == '"')
            {
                p++;
                while (p < s.Length && !(s[p] == '"' && (p + 1 >= s.Length || s[p + 1] != '"')))
                {
                    p += s[p] == '"' ? 2 : 1;
                }
                if (p >= s.Length)
                {
                    throw new GeneralException("Unterminated string in '" + s + "'");
                }
                p++;
                return s.Substring(start, p - start);
            }
            while (p < s.Length && s[p] != ',' && s[p] != ']' && s[p] != '[')
            {
                p++;
            }
            string atom = s.Substring(start, p - start).Trim();
            if (atom.Length == 0)
            {
                throw new GeneralException("Invalid RAPID literal '" + s + "'");
            }
            return atom;
        }

        private static void SkipBlanks(string s, ref int p)
        {
            while (p < s.Length && char.IsWhiteSpace(s[p]))
            {
                p++;
            }
        }

        /// <summary>Checks a parsed literal against a data type (and array dimensions from level on) and returns it in canonical form.</summary>
        public object Check(string type, int[] dims, int level, object node)
        {
            List<object> list = node as List<object>;
            if (level < dims.Length)
            {
                if (list == null || list.Count != dims[level])
                {
                    throw new GeneralException("Expected an array of " + dims[level] + " items, got '" + Format(node) + "'");
                }
                return list.ConvertAll(item => Check(type, dims, level + 1, item));
            }
            string atom = node as string;
            if (Same(type, "num"))
            {
                double value;
                if (atom == null || !double.TryParse(atom, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    throw new GeneralException("'" + Format(node) + "' is not a num");
                }
                return Num.Format(value);
            }
            if (Same(type, "bool"))
            {
                if (!Same(atom, "TRUE") && !Same(atom, "FALSE"))
                {
                    throw new GeneralException("'" + Format(node) + "' is not a bool");
                }
                return atom.ToUpperInvariant();
            }
            if (Same(type, "string"))
            {
                if (atom == null || atom[0] != '"')
                {
                    throw new GeneralException("'" + Format(node) + "' is not a string");
                }
                return atom;
            }
            StateRecord rec;
            if (!Records.TryGetValue(type, out rec))
            {
                throw new GeneralException("Unknown data type '" + type + "'");
            }
            if (list == null || list.Count != rec.Names.Count)
            {
                throw new GeneralException("'" + Format(node) + "' is not a " + type + " (" + rec.Names.Count + " components)");
            }
            List<object> result = new List<object>();
            for (int i = 0; i < list.Count; i++)
            {
                result.Add(Check(rec.Types[i], new int[0], 0, list[i]));
            }
            return result;
        }

        public static string Format(object node)
        {
            List<object> list = node as List<object>;
            if (list == null)
            {
                return (string)node;
            }
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(i > 0 ? "," : "").Append(Format(list[i]));
            }
            return sb.Append("]").ToString();
        }

        #endregion
    }

    internal static class XmlExtensions
    {
        public static IEnumerable<XmlElement> Elements(this XmlNodeList nodes)
        {
            foreach (XmlNode n in nodes)
            {
                XmlElement e = n as XmlElement;
                if (e != null)
                {
                    yield return e;
                }
            }
        }
    }
}
