/*
 * Exercises the tuning view while a weld runs, through a PendantDesktop and one shared Controller.
 * WhileWelding puts T_ROB1 into the welding state (running task, read welddata, tuning name,
 * arc-on and new-data signals), pumps messages so the view reacts, and runs the test's steps.
 * Afterwards it resets every touched signal, stops the task and restores the three data items. Tap
 * and Press reach private controls by reflection, and SetSignal writes I/O directly. The tests
 * check the + write, blocked tuning, the meters and loading a plug-in listed in ITune.xml.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Processes.Arc;
using Xunit;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// Tuning while the robot welds: the executing view that ArcViewMainApp creates, driven by the
    /// active task's execution state and the arc signals, as the controller console drives it.
    /// </summary>
    public class ExecutingViewTests
    {
        /// <summary>
        /// WeldStepped differs from WeldRead only in the third field of the first inner record: 21
        /// becomes 21.5, one + step on the Voltage row.
        /// </summary>
        private const string WeldRead = "[10,10,[0,0,21,10,0,200,0,0,0],[0,0,20,10,0,200,0,0,0]]";
        private const string WeldStepped = "[10,10,[0,0,21.5,10,0,200,0,0,0],[0,0,20,10,0,200,0,0,0]]";
        /// <summary>
        /// Shared by every test in the class for execution state and signal writes.
        /// </summary>
        private static readonly Controller Robot = new Controller();

        [Fact]
        public void PlusWhileWeldingWritesTheSteppedWelddataToInternalWeldW()
        {
            WhileWelding(view =>
            {
                Assert.True(view.Visible);
                Tap(view, "Voltage");
                Press(view, "cmdBarItemPlus");
                // One + press writes the whole welddata, with the voltage stepped, to the write
                // datum.
                Assert.Equal(WeldStepped, Datum.Read("InternalWeld_W"));
            });
        }

        [Fact]
        public void BlockedTuningWritesNothingUntilTheNextArcDataPulse()
        {
            WhileWelding(view =>
            {
                string written = Datum.Read("InternalWeld_W");
                // The row is chosen before the block arrives, so + is still enabled.
                Tap(view, "Voltage");
                SetSignal("soAwBlockTuning", 1);
                Press(view, "cmdBarItemPlus");
                // Nothing is written while soAwBlockTuning is 1.
                Assert.Equal(written, Datum.Read("InternalWeld_W"));

                // Driving the pulse 0 then 1 gives a rising edge. After it is pumped, a fresh tap
                // and + write the stepped value even though the block signal is still 1.
                SetSignal("soAwNewArcData", 0);
                SetSignal("soAwNewArcData", 1);
                PendantDesktop.Pump();
                Tap(view, "Voltage");
                Press(view, "cmdBarItemPlus");
                Assert.Equal(WeldStepped, Datum.Read("InternalWeld_W"));
            });
        }

        [Fact]
        public void MeasurementMetersFollowTheVoltageAndCurrentInputs()
        {
            WhileWelding(view =>
            {
                Press(view, "cmdBarItemMeas");
                ArcCtrlAnalogMeter[] meters = PendantDesktop.Find<ArcCtrlAnalogMeter>(view).ToArray();
                // The two meters are told apart only by their ranges: 0 to 40 for voltage, 100 to
                // 400 for current.
                ArcCtrlAnalogMeter volt = meters.Single(m => m.MinLevel == 0 && m.MaxLevel == 40);
                ArcCtrlAnalogMeter amp = meters.Single(m => m.MinLevel == 100 && m.MaxLevel == 400);
                SetSignal("siAwWeldVolt", 22.5);
                SetSignal("siAwWeldCurr", 350);
                // The values are checked straight after the signal writes, with no pump in
                // between.
                Assert.Equal(22.5, volt.Value);
                Assert.Equal(350, amp.Value);
                // A layout that leaves a meter no area; the resize runs in the message loop.
                Exception thrown = null;
                // An exception raised in the message loop reaches Application.ThreadException
                // rather than the setter, so the handler records it for the assert.
                System.Threading.ThreadExceptionEventHandler seen = (sender, e) => thrown = e.Exception;
                System.Windows.Forms.Application.ThreadException += seen;
                volt.Size = System.Drawing.Size.Empty;
                System.Windows.Forms.Application.ThreadException -= seen;
                Assert.Null(thrown);
            });
        }

        [Fact]
        public void PlugInListedInITuneXmlAddsItsRowAndIsCalled()
        {
            // Read only when the executing view is created, i.e. by the next desktop.
            string xml = Path.Combine(Path.GetDirectoryName(typeof(ArcViewExecuting).Assembly.Location), "ITune.xml");
            // The shipped file is kept in memory and written back in the finally block, so later
            // desktops load it unchanged.
            string shipped = File.ReadAllText(xml);
            // The replacement lists only StickoutTune, by assembly file name and full type name.
            File.WriteAllText(xml, "<Tuning><ITune><Stickout LoadAssembly=\""
                + Path.GetFileName(typeof(StickoutTune).Assembly.Location) + "\" Class=\""
                + typeof(StickoutTune).FullName + "\"/></ITune></Tuning>");
            // Calls is static, so entries from an earlier run are cleared first.
            StickoutTune.Calls.Clear();
            try
            {
                WhileWelding(view =>
                {
                    Tap(view, "Wire stickout");
                    Press(view, "cmdBarItemPlus");
                    // The plug-in sees Query, Start and NewWeldSegment before the + press writes
                    // 15 + 0.5 = 15.5.
                    Assert.Equal(new[] { "Query", "Start", "NewWeldSegment", "Write 15.5" }, StickoutTune.Calls);
                });
            }
            finally
            {
                File.WriteAllText(xml, shipped);
            }
        }

        /// <summary>
        /// Runs the steps on a new desktop's executing view while T_ROB1 welds with WeldRead in use:
        /// task running, arc on, a new-data pulse. Then arc off, signals at 0, task stopped, data restored.
        /// </summary>
        private static void WhileWelding(Action<ArcViewExecuting> steps)
        {
            string[] names = { "InternalWeld_R", "InternalWeld_W", "WeldTuningName" };
            // The current values are saved first, so the finally block can restore them whatever
            // the steps do.
            string[] saved = names.Select(name => Datum.Read(name)).ToArray();
            using (var pendant = new PendantDesktop())
            {
                try
                {
                    // Exactly one executing view is expected under the new desktop's main window.
                    ArcViewExecuting view = PendantDesktop.Find<ArcViewExecuting>(pendant.Main).Single();
                    Robot.SetExecutionState("T_ROB1", ExecutionState.Running);
                    Datum.Write(WeldRead, "InternalWeld_R");
                    Datum.Write("\"wd1\"", "WeldTuningName");
                    SetSignal("soArcProcActive", 1);
                    SetSignal("soAwNewArcData", 1);
                    // Pumping lets the view handle the signal and data changes before the steps
                    // run.
                    PendantDesktop.Pump();
                    steps(view);
                }
                finally
                {
                    // Every signal that any test touches goes back to 0, including the block
                    // signal and both analog inputs.
                    foreach (string signal in new[] { "soArcProcActive", "soAwNewArcData", "soAwBlockTuning", "siAwWeldVolt", "siAwWeldCurr" })
                    {
                        SetSignal(signal, 0);
                    }
                    Robot.SetExecutionState("T_ROB1", ExecutionState.Stopped);
                    for (int i = 0; i < names.Length; i++)
                    {
                        Datum.Write(saved[i], names[i]);
                    }
                    // A last pump lets the view handle the reset before the desktop is disposed.
                    PendantDesktop.Pump();
                }
            }
        }

        /// <summary>A tap on the weld list's row with that name.</summary>
        private static void Tap(ArcViewExecuting view, string row)
        {
            // The list view is reached through the private field _weldDataListView, so these tests
            // depend on that field name.
            PendantDesktop.TapRow(Reflect.Field<TpsListView>(view, "_weldDataListView"), row);
        }

        /// <summary>A tap on a command-bar item (ignored while it is disabled).</summary>
        private static void Press(ArcViewExecuting view, string item)
        {
            // The item is looked up by its field name on the view, such as cmdBarItemPlus.
            PendantDesktop.Press(view, Reflect.Field<object>(view, item));
        }

        private static void SetSignal(string name, double value)
        {
            // The signal is disposed straight after the write.
            using (Signal s = Robot.IOSystem.GetSignal(name))
            {
                s.SignalValue = value;
            }
        }
    }

    /// <summary>A tuning plug-in from outside: one weld row, each call logged.</summary>
    public class StickoutTune : ITune
    {
        /// <summary>
        /// Static so the test can read the log without holding the instance that the view creates
        /// from ITune.xml.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Starts at 15, equal to OriginalValue; WriteVariable replaces it.
        /// </summary>
        private double _value = 15;

        public override TuningVariable[] QueryVariables()
        {
            Calls.Add("Query");
            TuningVariable v;
            // The query reuses ReadVariable, giving one variable named Stickout, shown as Wire
            // stickout and stepped by 0.5 mm.
            ReadVariable("Stickout", out v);
            return new[] { v };
        }

        public override void ReadVariable(string varName, out TuningVariable variable)
        {
            variable = new TuningVariable
            {
                Name = varName, NameToDisplay = "Wire stickout", Value = _value, OriginalValue = 15, Increment = 0.5,
                Unit = "mm", Domain = TuningDomain.WeldTuning, UsingOriginalValue = true, Enabled = true
            };
        }

        public override void WriteVariable(TuningVariable variable)
        {
            // Invariant culture keeps the logged text as 15.5 under any current culture.
            Calls.Add("Write " + variable.Value.ToString(CultureInfo.InvariantCulture));
            _value = variable.Value;
        }

        public override void Start()
        {
            Calls.Add("Start");
        }

        public override void Stop()
        {
        }

        public override void NewWeldSegment()
        {
            Calls.Add("NewWeldSegment");
        }

        public override void Dispose()
        {
        }
    }
}
