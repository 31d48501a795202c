using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using Xunit;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// The Manual functions view as the desktop opens it, against the shipped state: active robot
    /// T_ROB1 (tAwSys_1 bFeedBwdEnabled TRUE), robot 2 without backward feed, RWARSE installed,
    /// sensor calibration pos sensCalib1 = [0,1.5,2], SensValZ 3.5, SensValGap 1.2.
    /// </summary>
    public class ManualFunctionsTests
    {
        [Fact]
        public void ForwardIsOnWhileHeldAndOffAfterRelease()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcViewManualFunctions view = Open(pendant);
                Control forward = Field<Control>(Field<object>(view, "_arcWirefeed"), "_picBoxFeedFwd");
                Call(forward, "OnMouseDown", Left());
                Assert.Equal(1.0, ValueOf("soAwManFeedFwd"));
                Release(forward);
                Assert.Equal(0.0, ValueOf("soAwManFeedFwd"));
                Assert.DoesNotContain(Text("OPT560_COMMON_TXT_WARNING"), pendant.Texts());

                Press(view, view.CancelItem);
                Assert.Empty(PendantDesktop.Find<ArcViewManualFunctions>(pendant.Main));
            }
        }

        [Fact]
        public void BackwardIsDisabledWhenTheActiveRobotsFeedBwdEnabledIsFalse()
        {
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewManualFunctions view = Open(pendant);
                    Control backward = Field<Control>(Field<object>(view, "_arcWirefeed"), "_picBoxFeedBwd");
                    Assert.True(backward.Enabled);

                    // The header drop-down makes ROB_2 (tAwSys_2: bFeedBwdEnabled FALSE) active.
                    MasterDlgDropDownControl header = PendantDesktop.Find<MasterDlgDropDownControl>(view).Single();
                    Tap(header);
                    Tap(PendantDesktop.Find<MasterDlgDropDownItemControl>(header).Single(i => i.Visible && (string)i.Tag == "ROB_2"));
                    PendantDesktop.Pump();
                    Assert.Equal("\"T_ROB2\"", Data("ActiveWeldIRB"));
                    Assert.False(backward.Enabled);
                    Press(view, view.CancelItem);
                }
            }
            finally
            {
                using (ArcSystemData data = new ArcSystemData())
                {
                    data.SetActiveWeldTask("T_ROB1");
                }
            }
        }

        [Fact]
        public void SensorShowsItsValuesLessTheCalibrationOffsetsWhileOn()
        {
            string y = Data("SensValY", "5");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewManualFunctions view = Open(pendant);
                    object sensor = Field<object>(view, "_arcSensor");
                    Control button = Field<Control>(sensor, "_picBoxSensor");
                    Tap(button);
                    Assert.Equal(1.0, ValueOf("soAwSensor"));
                    Assert.True(Toggled(button));

                    // The one-second timer fills the readouts.
                    Label yVal = Field<Label>(sensor, "lblYVal");
                    DateTime end = DateTime.Now.AddSeconds(5);
                    while (yVal.Text == "---" && DateTime.Now < end)
                    {
                        PendantDesktop.Pump();
                        Thread.Sleep(50);
                    }
                    Assert.Equal(3.5.ToString(), yVal.Text);
                    Assert.Equal(1.5.ToString(), Field<Label>(sensor, "lblZVal").Text);
                    Assert.Equal(1.2.ToString(), Field<Label>(sensor, "lblGapVal").Text);
                    Assert.Equal(1.0, ValueOf("soAwSensorValues"));

                    Tap(button);
                    Assert.Equal(0.0, ValueOf("soAwSensor"));
                    Assert.False(Toggled(button));
                    Assert.Equal("---", yVal.Text);
                    Press(view, view.CancelItem);
                }
            }
            finally
            {
                Data("SensValY", y);
                using (Controller c = new Controller())
                using (Signal sensor = c.IOSystem.GetSignal("soAwSensor"))
                using (Signal values = c.IOSystem.GetSignal("soAwSensorValues"))
                {
                    sensor.SignalValue = 0;
                    values.SignalValue = 0;
                }
            }
        }

        /// <summary>
        /// The process shares one controller state, so the view runs in an application domain of its
        /// own whose controller reads the shipped state less soAwManFeedFwd (as ARC_CONTROLLER does for
        /// the start program).
        /// </summary>
        [Fact]
        public void ForwardWithoutItsSignalWarnsNamingItOnReleaseAndTheRestWorks()
        {
            string shipped = Path.Combine(Path.GetDirectoryName(typeof(Controller).Assembly.Location), "controller.xml");
            XmlDocument state = new XmlDocument();
            state.Load(shipped);
            XmlNode fwd = state.SelectSingleNode("/controller/signal[@name='soAwManFeedFwd']");
            fwd.ParentNode.RemoveChild(fwd);
            string file = Path.Combine(Path.GetTempPath(), "arc-no-feedfwd-" + Guid.NewGuid().ToString("N") + ".xml");
            state.Save(file);

            string before = Environment.GetEnvironmentVariable("ARC_CONTROLLER");
            AppDomain domain = null;
            try
            {
                Environment.SetEnvironmentVariable("ARC_CONTROLLER", file);
                domain = AppDomain.CreateDomain("no-feedfwd", null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(PressForwardThenBackward);
                string[] seen = (string[])domain.GetData("seen");

                string warning = string.Format(Text("OPT560_AWMAN_TXT_FEEDERROR"), "soAwManFeedFwd");
                Assert.Equal(new[] { "pressed:False", "warning:True", "rev held:1", "rev released:0" }, seen.Take(4));
                Assert.Contains(warning, seen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ARC_CONTROLLER", before);
                if (domain != null)
                {
                    AppDomain.Unload(domain);
                }
                File.Delete(file);
            }
        }

        /// <summary>Runs in the other domain; leaves what it saw in its "seen" data.</summary>
        private static void PressForwardThenBackward()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcViewManualFunctions view = Open(pendant);
                object wirefeed = Field<object>(view, "_arcWirefeed");
                Control forward = Field<Control>(wirefeed, "_picBoxFeedFwd");
                Call(forward, "OnMouseDown", Left());
                bool warnedOnPress = pendant.Texts().Contains(Text("OPT560_COMMON_TXT_WARNING"));
                Release(forward);
                string[] texts = pendant.Texts().ToArray();
                PendantDesktop.Find<Button>(pendant.Window).Single(b => b.Text == "OK").PerformClick();

                Control backward = Field<Control>(wirefeed, "_picBoxFeedBwd");
                Call(backward, "OnMouseDown", Left());
                double held = ValueOf("soAwManFeedRev");
                Release(backward);
                AppDomain.CurrentDomain.SetData("seen", new[]
                {
                    "pressed:" + warnedOnPress,
                    "warning:" + texts.Contains(Text("OPT560_COMMON_TXT_WARNING")),
                    "rev held:" + held.ToString(CultureInfo.InvariantCulture),
                    "rev released:" + ValueOf("soAwManFeedRev").ToString(CultureInfo.InvariantCulture)
                }.Concat(texts).ToArray());
                Press(view, view.CancelItem);
            }
        }

        /// <summary>Taps the desktop's Manual functions button (ArcDesktopClicked) and returns the view.</summary>
        private static ArcViewManualFunctions Open(PendantDesktop pendant)
        {
            Tap(Field<Control>(pendant.Main, "_picManualFunctions"));
            PendantDesktop.Pump();
            return PendantDesktop.Find<ArcViewManualFunctions>(pendant.Main).Single();
        }

        /// <summary>Releases a held button: MouseUp, then the Click that follows it.</summary>
        private static void Release(Control button)
        {
            Call(button, "OnMouseUp", Left());
            Tap(button);
            PendantDesktop.Pump();
        }

        private static MouseEventArgs Left()
        {
            return new MouseEventArgs(MouseButtons.Left, 1, 36, 36, 0);
        }

        private static void Press(Control dialog, object menuItem)
        {
            PendantDesktop.Find<Button>(dialog).Single(b => b.Tag == menuItem).PerformClick();
            PendantDesktop.Pump();
        }

        private static void Tap(Control control)
        {
            Call(control, "OnClick", EventArgs.Empty);
        }

        private static void Call(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        private static bool Toggled(Control button)
        {
            return (bool)button.GetType().GetProperty("Toggled").GetValue(button);
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static string Text(string key)
        {
            return new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings",
                TafAssembly.Load("FlexPendantArcTexts.dll")).GetString(key);
        }

        private static double ValueOf(string name)
        {
            using (Controller c = new Controller())
            using (Signal s = c.IOSystem.GetSignal(name))
            {
                return s.SignalValue;
            }
        }

        /// <summary>The datum's value; with a literal it is written after the read.</summary>
        private static string Data(string name, string literal = null)
        {
            using (Controller c = new Controller())
            using (RapidData rd = c.Rapid.GetRapidData(name))
            {
                IRapidData d = rd.Value;
                string value = d.ToString();
                if (literal != null)
                {
                    d.FillFromString(literal);
                    rd.Value = d;
                }
                return value;
            }
        }
    }
}
