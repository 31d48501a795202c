using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// The Settings view as the desktop opens it, against the shipped state: active robot T_ROB1
    /// (robot index 1), arc system 1 (SI units) selected, arc system 2 in US units. Each test puts
    /// back nActWeldSystem and the increment arrays.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private static readonly string[] Saved =
        {
            "nActWeldSystem", "iweldspeed_incr", "iwirefeed_incr", "idistance_incr",
            "ivoltage_incr", "icontrol_incr", "icurrent_incr"
        };

        private readonly string[] _before;

        public SettingsTests()
        {
            TestSetup.Init();
            _before = Saved.Select(name => Datum.Read(name)).ToArray();
        }

        public void Dispose()
        {
            for (int i = 0; i < Saved.Length; i++)
            {
                Datum.Write(_before[i], Saved[i]);
            }
        }

        private static DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton SystemButton(ArcViewSettings view, int system)
        {
            return PendantDesktop.Find<DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton>(view).ElementAt(system - 1);
        }

        /// <summary>The value column of increment row 0..5 (speed, feed, distance, voltage, control, current).</summary>
        private static string Row(ArcViewSettings view, int row)
        {
            return PendantDesktop.Find<DRAVEVIO.Robotics.Tps.Windows.Forms.ListView>(view).Single().Items[row].SubItems[1].Text;
        }

        /// <summary>Taps an increment row and types keys on the keypad that opens ("OK" included).</summary>
        private static TpsCtrlNumPadWrapper Enter(ArcViewSettings view, int row, params string[] keys)
        {
            var list = PendantDesktop.Find<DRAVEVIO.Robotics.Tps.Windows.Forms.ListView>(view).Single();
            PendantDesktop.Raise(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 26 + 36 * row + 18, 0));
            PendantDesktop.Pump();
            TpsCtrlNumPadWrapper pad = PendantDesktop.Find<TpsCtrlNumPadWrapper>(view).Single();
            foreach (string key in keys)
            {
                PendantDesktop.Find<System.Windows.Forms.Button>(pad).Single(b => b.Text == key).PerformClick();
                PendantDesktop.Pump();
            }
            return pad;
        }

        private static void TapOk(ArcViewSettings view)
        {
            CommandBar bar = PendantDesktop.Find<CommandBar>(view).Single();
            PendantDesktop.Find<System.Windows.Forms.Button>(bar).Single(b => b.Text == "OK").PerformClick();
            PendantDesktop.Pump();
        }

        private static double Num(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void WireFeedIncrementOfTheUsSystemIsStoredInSiAndShownAgainInIpm()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcViewSettings view = pendant.Open<ArcViewSettings>("_picSettings");
                SystemButton(view, 2).Checked = true;
                Enter(view, 1, "1", "0", "OK");
                Assert.Equal("10  ipm", Row(view, 1));
                TapOk(view);

                Assert.Empty(PendantDesktop.Find<ArcViewSettings>(pendant.Main));
                Assert.Equal(4.2333, Num(Datum.ReadItem("iwirefeed_incr", 1, 2)), 3);
                view = pendant.Open<ArcViewSettings>("_picSettings");
                Assert.Equal("10  ipm", Row(view, 1));
            }
        }

        [Fact]
        public void OnlyChangedIncrementsAreWrittenAndTooLargeDistanceIsRefused()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcViewSettings view = pendant.Open<ArcViewSettings>("_picSettings");
                SystemButton(view, 2).Checked = true;
                // 1 inch is above the keypad's maximum of 2.9 mm; the pad stays open, Cancel keeps the old value.
                TpsCtrlNumPadWrapper pad = Enter(view, 2, "1", "OK");
                Assert.True(pad.Visible);
                Assert.Equal(2.9 / 25.4, pad.Max, 6);
                pad.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "Cancel").PerformClick();
                Enter(view, 5, "7", "OK");
                TapOk(view);

                // Every other increment keeps its exact stored value (a round trip through
                // ipm/inch would change speed and distance of system 2).
                for (int i = 1; i < Saved.Length; i++)
                {
                    if (Saved[i] != "icurrent_incr")
                    {
                        Assert.Equal(_before[i], Datum.Read(Saved[i]));
                    }
                }
                Assert.Equal(7, Num(Datum.ReadItem("icurrent_incr", 1, 2)));
                Assert.Equal(Num(_before[6].Trim('[', ']').Split(',')[0]), Num(Datum.ReadItem("icurrent_incr", 1, 1)));
            }
        }

        [Fact]
        public void UnderACommaCultureIncrementsAreReadAsRapidTextAndAPrefilledValueIsKept()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewSettings view = pendant.Open<ArcViewSettings>("_picSettings");
                    Assert.Equal("0,5  V", Row(view, 3));
                    SystemButton(view, 2).Checked = true;
                    // The pad opens with the speed increment 1 mm/s = 2.36 ipm; OK confirms it.
                    Enter(view, 0, "OK");
                    Assert.Empty(PendantDesktop.Find<TpsCtrlNumPadWrapper>(pendant.Window));
                    TapOk(view);
                    Assert.Equal(1, Num(Datum.ReadItem("iweldspeed_incr", 1, 2)), 2);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A state whose distance increments hold arc system 1 only: reading them for system 2
        /// fails while the view is built.
        /// </summary>
        [Fact]
        public void AFailedIncrementReadIsReportedAndTheViewOpens()
        {
            string[] seen = PendantDesktop.InOwnState(state =>
            {
                XmlElement incr = (XmlElement)state.SelectSingleNode("//data[@name='idistance_incr']");
                incr.SetAttribute("dims", "4,1");
                incr.SetAttribute("value", "[[0.5],[0.5],[0.5],[0.5]]");
            }, OpenSettings);

            Assert.Contains(PendantDesktop.Text("OPT560_AWMAN_TXT_ERR_READINCRVAR"), seen);
        }

        /// <summary>Runs in the other domain; leaves the texts shown with the opened view in its "seen" data.</summary>
        private static void OpenSettings()
        {
            using (var pendant = new PendantDesktop())
            {
                pendant.Open<ArcViewSettings>("_picSettings");
                AppDomain.CurrentDomain.SetData("seen", pendant.Texts().ToArray());
            }
        }

        [Fact]
        public void SelectedSystemIsWrittenAndWeldingSystemChangedRaised()
        {
            int raised = 0;
            EventHandler count = delegate { raised++; };
            ArcSystemData.WeldingSystemChanged += count;
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewSettings view = pendant.Open<ArcViewSettings>("_picSettings");
                    Assert.True(SystemButton(view, 1).Checked);
                    SystemButton(view, 2).Checked = true;
                    // The rows follow the picked system's units before anything is written.
                    Assert.EndsWith("ipm", Row(view, 0));
                    Assert.EndsWith("inch", Row(view, 2));
                    Assert.Equal(0, raised);
                    Assert.Equal("1", Datum.Read("nActWeldSystem"));

                    TapOk(view);
                    Assert.Equal("2", Datum.Read("nActWeldSystem"));
                    Assert.True(raised > 0);
                    view = pendant.Open<ArcViewSettings>("_picSettings");
                    Assert.True(SystemButton(view, 2).Checked);
                    Assert.False(SystemButton(view, 1).Checked);
                }
            }
            finally
            {
                ArcSystemData.WeldingSystemChanged -= count;
            }
        }
    }
}
