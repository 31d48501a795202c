/*
 * Tests the manual functions view opened from the desktop. Its wire feed forward, backward and
 * stickout buttons, the gas button and the sensor toggle each drive an output signal. A held
 * button is simulated by raising OnMouseDown and then calling Release (OnMouseUp, a click, a
 * pump), and signals are read back through a new Controller each time. One failure path makes the
 * controller refuse a write of 0; the other runs in another domain with a state that lacks a
 * signal. Each test expects a warning that names the signal. Tests that change data, the active
 * robot or signals restore them in finally blocks.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics;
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
                // The view is opened through its picture box on the desktop, and its parts are
                // then reached by field name.
                ArcViewManualFunctions view = pendant.Open<ArcViewManualFunctions>("_picManualFunctions");
                Control forward = Reflect.Field<Control>(Reflect.Field<object>(view, "_arcWirefeed"), "_picBoxFeedFwd");
                PendantDesktop.Raise(forward, "OnMouseDown", Left());
                // The signal is 1 while the button is held and drops to 0 on release, with no
                // warning shown.
                Assert.Equal(1.0, ValueOf("soAwManFeedFwd"));
                Release(forward);
                Assert.Equal(0.0, ValueOf("soAwManFeedFwd"));
                Assert.DoesNotContain(PendantDesktop.Text("OPT560_COMMON_TXT_WARNING"), pendant.Texts());

                // Cancel closes the view, leaving none under the main window.
                PendantDesktop.Press(view, view.CancelItem);
                Assert.Empty(PendantDesktop.Find<ArcViewManualFunctions>(pendant.Main));
            }
        }

        [Fact]
        public void ARefusedReleaseWarnsNamingTheSignalThatMayStillBeOn()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcViewManualFunctions view = pendant.Open<ArcViewManualFunctions>("_picManualFunctions");
                object wirefeed = Reflect.Field<object>(view, "_arcWirefeed");
                // Each tuple holds the owning part, the button field, the signal it drives and the
                // warning text key; gas has its own key.
                var buttons = new[]
                {
                    Tuple.Create(wirefeed, "_picBoxFeedFwd", "soAwManFeedFwd", "OPT560_AWMAN_TXT_FEEDERROR"),
                    Tuple.Create(wirefeed, "_picBoxFeedBwd", "soAwManFeedRev", "OPT560_AWMAN_TXT_FEEDERROR"),
                    Tuple.Create(wirefeed, "_picBoxFeedStickout", "soAwManFeed15mm", "OPT560_AWMAN_TXT_FEEDERROR"),
                    Tuple.Create(Reflect.Field<object>(view, "_arcGas"), "_picBoxGas", "soAwManGasOn", "OPT560_AWMAN_TXT_GASERROR")
                };
                foreach (var b in buttons)
                {
                    Control button = Reflect.Field<Control>(b.Item1, b.Item2);
                    PendantDesktop.Raise(button, "OnMouseDown", Left());
                    // The refusing handler is attached only around Release, after the press has
                    // already set the signal to 1.
                    using (Controller c = new Controller())
                    using (Signal signal = c.IOSystem.GetSignal(b.Item3))
                    {
                        // The controller refuses the write of 0.
                        signal.Changed += RefuseZero;
                        Release(button);
                    }
                    // The warning text is a format string filled with the signal name, and OK
                    // dismisses the dialog before the next button.
                    Assert.Contains(string.Format(PendantDesktop.Text(b.Item4), b.Item3), pendant.Texts());
                    PendantDesktop.Find<Button>(pendant.Window).Single(ok => ok.Text == "OK").PerformClick();
                }
                PendantDesktop.Press(view, view.CancelItem);
            }
        }

        private static void RefuseZero(object sender, SignalChangedEventArgs e)
        {
            // Writes of any value other than 0 go through.
            if (e.NewSignalState.Value == 0)
            {
                throw new GeneralException("write refused");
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
                    // In the shipped state the active robot has backward feed enabled.
                    Assert.True(backward.Enabled);

                    // The header drop-down makes ROB_2 (tAwSys_2: bFeedBwdEnabled FALSE) active.
                    MasterDlgDropDownControl header = PendantDesktop.Find<MasterDlgDropDownControl>(view).Single();
                    PendantDesktop.Tap(header);
                    // The drop-down item is chosen by its Tag, and only a visible item counts.
                    PendantDesktop.Tap(PendantDesktop.Find<MasterDlgDropDownItemControl>(header).Single(i => i.Visible && (string)i.Tag == "ROB_2"));
                    PendantDesktop.Pump();
                    // The choice is stored in ActiveWeldIRB as a quoted task name.
                    Assert.Equal("\"T_ROB2\"", Datum.Read("ActiveWeldIRB"));
                    Assert.False(backward.Enabled);
                    PendantDesktop.Press(view, view.CancelItem);
                }
            }
            finally
            {
                // T_ROB1 is made active again even when an assert fails.
                PendantDesktop.RestoreRobot();
            }
        }

        [Fact]
        public void SensorShowsItsValuesLessTheCalibrationOffsetsWhileOn()
        {
            string y = Datum.Read("SensValY");
            // Y is set to 5 so that, less the calibration value 1.5, the readout shows 3.5.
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
                    // Each tap flips both the signal and the button's toggled look.
                    Assert.True(PendantDesktop.Toggled(button));

                    // The one-second timer fills the readouts.
                    Label yVal = Reflect.Field<Label>(sensor, "lblYVal");
                    // Polls for up to five seconds, pumping messages, until the timer replaces the
                    // "---" placeholder.
                    DateTime end = DateTime.Now.AddSeconds(5);
                    while (yVal.Text == "---" && DateTime.Now < end)
                    {
                        PendantDesktop.Pump();
                        Thread.Sleep(50);
                    }
                    // The expected texts are built in the current culture. Y 5 - 1.5 = 3.5, Z 3.5
                    // - 2 = 1.5, and the gap 1.2 is shown unchanged.
                    Assert.Equal(3.5.ToString(), yVal.Text);
                    Assert.Equal(1.5.ToString(), Reflect.Field<Label>(sensor, "lblZVal").Text);
                    Assert.Equal(1.2.ToString(), Reflect.Field<Label>(sensor, "lblGapVal").Text);
                    // Turning the sensor on also sets soAwSensorValues.
                    Assert.Equal(1.0, ValueOf("soAwSensorValues"));

                    PendantDesktop.Tap(button);
                    Assert.Equal(0.0, ValueOf("soAwSensor"));
                    Assert.False(PendantDesktop.Toggled(button));
                    // Turning the sensor off puts the placeholder back.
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
                    // Both outputs go to 0 in case a failed assert left them set.
                    sensor.SignalValue = 0;
                    values.SignalValue = 0;
                }
            }
        }

        /// <summary>
        /// A state less soAwManFeedFwd and b_HideManualSensorFunc: the other buttons work and the
        /// sensor group stays visible.
        /// </summary>
        [Fact]
        public void ForwardWithoutItsSignalWarnsNamingItOnReleaseAndTheRestWorks()
        {
            // InOwnState edits the state XML with the first delegate, then runs
            // PressForwardThenBackward in another domain and returns what it stored as "seen".
            string[] seen = PendantDesktop.InOwnState(state =>
            {
                foreach (string path in new[] { "//signal[@name='soAwManFeedFwd']", "//data[@name='b_HideManualSensorFunc']" })
                {
                    XmlNode node = state.SelectSingleNode(path);
                    node.ParentNode.RemoveChild(node);
                }
            }, PressForwardThenBackward);

            string warning = string.Format(PendantDesktop.Text("OPT560_AWMAN_TXT_FEEDERROR"), "soAwManFeedFwd");
            // The first five entries are the flags in the order PressForwardThenBackward builds
            // them, followed by the captured dialog texts.
            Assert.Equal(new[] { "pressed:False", "warning:True", "rev held:1", "rev released:0", "sensor shown:True" }, seen.Take(5));
            // The press itself does not warn; the warning that names the missing signal comes on
            // release.
            Assert.Contains(warning, seen);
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
                // Checked before release, so a warning shown on the press itself would show up
                // here.
                bool warnedOnPress = pendant.Texts().Contains(PendantDesktop.Text("OPT560_COMMON_TXT_WARNING"));
                Release(forward);
                string[] texts = pendant.Texts().ToArray();
                PendantDesktop.Find<Button>(pendant.Window).Single(b => b.Text == "OK").PerformClick();

                Control backward = Reflect.Field<Control>(wirefeed, "_picBoxFeedBwd");
                PendantDesktop.Raise(backward, "OnMouseDown", Left());
                // Read while held, to show that backward feed still drives its signal.
                double held = ValueOf("soAwManFeedRev");
                Release(backward);
                // The results cross the domain boundary as a string array in AppDomain data, flags
                // first and then the dialog texts.
                AppDomain.CurrentDomain.SetData("seen", new[]
                {
                    "pressed:" + warnedOnPress,
                    "warning:" + texts.Contains(PendantDesktop.Text("OPT560_COMMON_TXT_WARNING")),
                    "rev held:" + held.ToString(CultureInfo.InvariantCulture),
                    "rev released:" + ValueOf("soAwManFeedRev").ToString(CultureInfo.InvariantCulture),
                    "sensor shown:" + Reflect.Field<Control>(Reflect.Field<object>(view, "_arcSensor"), "_groupBox").Visible
                }.Concat(texts).ToArray());
                PendantDesktop.Press(view, view.CancelItem);
            }
        }

        /// <summary>Releases a held button: MouseUp, then the Click that follows it.</summary>
        private static void Release(Control button)
        {
            // MouseUp comes first and then a click, the same order a real release produces.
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
            // A new Controller per read, disposed together with the signal.
            using (Controller c = new Controller())
            using (Signal s = c.IOSystem.GetSignal(name))
            {
                return s.SignalValue;
            }
        }
    }
}
