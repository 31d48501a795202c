using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Processes.Arc;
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
                ArcViewManualFunctions view = pendant.Open<ArcViewManualFunctions>("_picManualFunctions");
                Control forward = Reflect.Field<Control>(Reflect.Field<object>(view, "_arcWirefeed"), "_picBoxFeedFwd");
                PendantDesktop.Raise(forward, "OnMouseDown", Left());
                Assert.Equal(1.0, ValueOf("soAwManFeedFwd"));
                Release(forward);
                Assert.Equal(0.0, ValueOf("soAwManFeedFwd"));
                Assert.DoesNotContain(PendantDesktop.Text("OPT560_COMMON_TXT_WARNING"), pendant.Texts());

                PendantDesktop.Press(view, view.CancelItem);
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
                    ArcViewManualFunctions view = pendant.Open<ArcViewManualFunctions>("_picManualFunctions");
                    Control backward = Reflect.Field<Control>(Reflect.Field<object>(view, "_arcWirefeed"), "_picBoxFeedBwd");
                    Assert.True(backward.Enabled);

                    // The header drop-down makes ROB_2 (tAwSys_2: bFeedBwdEnabled FALSE) active.
                    MasterDlgDropDownControl header = PendantDesktop.Find<MasterDlgDropDownControl>(view).Single();
                    PendantDesktop.Tap(header);
                    PendantDesktop.Tap(PendantDesktop.Find<MasterDlgDropDownItemControl>(header).Single(i => i.Visible && (string)i.Tag == "ROB_2"));
                    PendantDesktop.Pump();
                    Assert.Equal("\"T_ROB2\"", Datum.Read("ActiveWeldIRB"));
                    Assert.False(backward.Enabled);
                    PendantDesktop.Press(view, view.CancelItem);
                }
            }
            finally
            {
                PendantDesktop.RestoreRobot();
            }
        }

        [Fact]
        public void SensorShowsItsValuesLessTheCalibrationOffsetsWhileOn()
        {
            string y = Datum.Read("SensValY");
            Datum.Write("5", "SensValY");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewManualFunctions view = pendant.Open<ArcViewManualFunctions>("_picManualFunctions");
                    object sensor = Reflect.Field<object>(view, "_arcSensor");
                    Control button = Reflect.Field<Control>(sensor, "_picBoxSensor");
                    PendantDesktop.Tap(button);
                    Assert.Equal(1.0, ValueOf("soAwSensor"));
                    Assert.True(PendantDesktop.Toggled(button));

                    // The one-second timer fills the readouts.
                    Label yVal = Reflect.Field<Label>(sensor, "lblYVal");
                    DateTime end = DateTime.Now.AddSeconds(5);
                    while (yVal.Text == "---" && DateTime.Now < end)
                    {
                        PendantDesktop.Pump();
                        Thread.Sleep(50);
                    }
                    Assert.Equal(3.5.ToString(), yVal.Text);
                    Assert.Equal(1.5.ToString(), Reflect.Field<Label>(sensor, "lblZVal").Text);
                    Assert.Equal(1.2.ToString(), Reflect.Field<Label>(sensor, "lblGapVal").Text);
                    Assert.Equal(1.0, ValueOf("soAwSensorValues"));

                    PendantDesktop.Tap(button);
                    Assert.Equal(0.0, ValueOf("soAwSensor"));
                    Assert.False(PendantDesktop.Toggled(button));
                    Assert.Equal("---", yVal.Text);
                    PendantDesktop.Press(view, view.CancelItem);
                }
            }
            finally
            {
                Datum.Write(y, "SensValY");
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

                string warning = string.Format(PendantDesktop.Text("OPT560_AWMAN_TXT_FEEDERROR"), "soAwManFeedFwd");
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
                ArcViewManualFunctions view = pendant.Open<ArcViewManualFunctions>("_picManualFunctions");
                object wirefeed = Reflect.Field<object>(view, "_arcWirefeed");
                Control forward = Reflect.Field<Control>(wirefeed, "_picBoxFeedFwd");
                PendantDesktop.Raise(forward, "OnMouseDown", Left());
                bool warnedOnPress = pendant.Texts().Contains(PendantDesktop.Text("OPT560_COMMON_TXT_WARNING"));
                Release(forward);
                string[] texts = pendant.Texts().ToArray();
                PendantDesktop.Find<Button>(pendant.Window).Single(b => b.Text == "OK").PerformClick();

                Control backward = Reflect.Field<Control>(wirefeed, "_picBoxFeedBwd");
                PendantDesktop.Raise(backward, "OnMouseDown", Left());
                double held = ValueOf("soAwManFeedRev");
                Release(backward);
                AppDomain.CurrentDomain.SetData("seen", new[]
                {
                    "pressed:" + warnedOnPress,
                    "warning:" + texts.Contains(PendantDesktop.Text("OPT560_COMMON_TXT_WARNING")),
                    "rev held:" + held.ToString(CultureInfo.InvariantCulture),
                    "rev released:" + ValueOf("soAwManFeedRev").ToString(CultureInfo.InvariantCulture)
                }.Concat(texts).ToArray());
                PendantDesktop.Press(view, view.CancelItem);
            }
        }

        /// <summary>Releases a held button: MouseUp, then the Click that follows it.</summary>
        private static void Release(Control button)
        {
            PendantDesktop.Raise(button, "OnMouseUp", Left());
            PendantDesktop.Tap(button);
            PendantDesktop.Pump();
        }

        private static MouseEventArgs Left()
        {
            return new MouseEventArgs(MouseButtons.Left, 1, 36, 36, 0);
        }

        private static double ValueOf(string name)
        {
            using (Controller c = new Controller())
            using (Signal s = c.IOSystem.GetSignal(name))
            {
                return s.SignalValue;
            }
        }
    }
}
