// Stand-in start program's controller console: standard input stands in for the robot side (signals, mode, task state, RAPID data) and for the program-data editor (view).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Tps.Controls;

namespace PendantHost
{
    /// <summary>
    /// Reads one command a line from standard input on a background thread and runs it on the UI
    /// thread: signal NAME VALUE, mode auto|manual, exec TASK running|stopped, data NAME LITERAL,
    /// show NAME, view TASK NAME.
    /// </summary>
    internal class ControllerConsole
    {
        private static readonly Dictionary<string, string> Usages = new Dictionary<string, string>
        {
            { "signal", "signal NAME VALUE" },
            { "mode", "mode auto|manual" },
            { "exec", "exec TASK running|stopped" },
            { "data", "data NAME LITERAL" },
            { "show", "show NAME" },
            { "view", "view TASK NAME" }
        };

        private readonly Form _form;
        private readonly Controller _controller;
        private ArcMasking _masking;

        public ControllerConsole(Form form)
        {
            _form = form;
            _controller = new Controller();
        }

        public void Start()
        {
            Thread thread = new Thread(ReadLines);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReadLines()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string command = line.Trim();
                if (command.Length == 0)
                {
                    continue;
                }
                try
                {
                    _form.Invoke((MethodInvoker)delegate { Execute(command); });
                }
                catch (InvalidOperationException)
                {
                    // The window is gone (ObjectDisposedException is one of these).
                    return;
                }
            }
        }

        private void Execute(string line)
        {
            try
            {
                string[] words = line.Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                string usage;
                if (!Usages.TryGetValue(words[0], out usage))
                {
                    throw new ArgumentException("unknown command '" + words[0] + "' (" + string.Join(", ", Usages.Keys) + ")");
                }
                if (words.Length < usage.Split(' ').Length)
                {
                    throw new ArgumentException("usage: " + usage);
                }
                switch (words[0])
                {
                    case "signal":
                        using (Signal signal = _controller.IOSystem.GetSignal(words[1]))
                        {
                            signal.SignalValue = double.Parse(words[2], CultureInfo.InvariantCulture);
                        }
                        break;
                    case "mode":
                        _controller.SetOperatingMode(ParseEnum<ControllerOperatingMode>(words[1], usage));
                        break;
                    case "exec":
                        _controller.SetExecutionState(words[1], ParseEnum<ExecutionState>(words[2].Trim(), usage));
                        break;
                    case "data":
                        using (RapidData rd = _controller.Rapid.GetRapidData(words[1]))
                        {
                            IRapidData d = rd.Value;
                            d.FillFromString(words[2]);
                            rd.Value = d;
                        }
                        break;
                    case "show":
                        Show(words[1]);
                        return;
                    case "view":
                        View(words[1], words[2].Trim());
                        return;
                }
                Print("ok");
            }
            catch (Exception ex)
            {
                Print("error: " + ex.Message);
            }
        }

        /// <summary>The enum member whose name is the word, in any case ("auto" gives Auto).</summary>
        private static T ParseEnum<T>(string word, string usage)
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(value.ToString(), word, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            throw new ArgumentException("usage: " + usage);
        }

        /// <summary>Prints a RAPID datum, or the signal of that name when there is no such datum.</summary>
        private void Show(string name)
        {
            RapidData rd;
            try
            {
                rd = _controller.Rapid.GetRapidData(name);
            }
            catch (GeneralException)
            {
                using (Signal signal = _controller.IOSystem.GetSignal(name))
                {
                    Print(name + " = " + signal.SignalValue.ToString(CultureInfo.InvariantCulture));
                }
                return;
            }
            using (rd)
            {
                Print(name + " = " + rd.Value.ToString());
            }
        }

        /// <summary>
        /// What the program-data editor does with the ArcMasking plug-in for one datum: scope,
        /// filtered value string, then each visible component with its display value and unit.
        /// </summary>
        private void View(string task, string name)
        {
            if (_masking == null)
            {
                _masking = new ArcMasking();
            }
            RapidDataInfo rdi = new RapidDataInfo(task, name);
            _masking.SetActiveScope(task, rdi.DataType);
            Print("value: " + _masking.FilterValueString(rdi));
            RapidDataDefinition definition;
            using (RapidData rd = new RapidData(rdi))
            {
                definition = rd.GetDataTypeDefinition();
            }
            PrintComponents(definition, "  ");
        }

        /// <summary>A record's visible components, depth first; an atomic datum is its own single item.</summary>
        private void PrintComponents(RapidDataDefinition record, string indent)
        {
            RapidDataDefinition[] items = record.BaseDataType.SymbolType == SymbolType.Record
                ? record.Components : new RapidDataDefinition[] { record };
            foreach (RapidDataDefinition c in items)
            {
                if (!_masking.FilterDataItem(c))
                {
                    continue;
                }
                if (c.BaseDataType.SymbolType == SymbolType.Record)
                {
                    Print(indent + c.Name + ":");
                    PrintComponents(c, indent + "  ");
                }
                else
                {
                    Print((indent + c.Name + " = " + _masking.ConvertData(c, TpsProcessAdaptions.ConvertOperation.ConversionFromSI)
                        + " " + _masking.GetUnit(c)).TrimEnd());
                }
            }
        }

        private static void Print(string text)
        {
            Console.Out.WriteLine(text);
            Console.Out.Flush();
        }
    }
}
