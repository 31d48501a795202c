using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
    /// The Blocking view as the desktop opens it, and the header's blocking icons, against the shipped
    /// state: active welding robot T_ROB1 (item 1), robot 2 at item 2, weld inhibit input of robot 1 in
    /// arc system 1 diWeldInhib1_1, autoinhib_on FALSE, Manual mode. Each test puts the Block*Int
    /// arrays back.
    /// </summary>
    public class BlockingTests : IDisposable
    {
        private static readonly string[] Arrays = { "BlockWeldingInt", "BlockWeavingInt", "BlockTrackingInt", "BlockAllInt" };
        private static readonly string[] Singles = { "_picBoxWeldBlocked", "_picBoxWeaveBlocked", "_picBoxTrackBlocked" };
        private const string None = "[FALSE,FALSE,FALSE,FALSE]";
        private readonly string[] _saved;

        public BlockingTests()
        {
            TestSetup.Init();
            _saved = Arrays.Select(Read).ToArray();
        }

        public void Dispose()
        {
            for (int i = 0; i < Arrays.Length; i++)
            {
                Write(Arrays[i], _saved[i]);
            }
        }

        [Fact]
        public void WeldAndTrackToggledThenOkBlockTheActiveRobotAndShowInTheHeader()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcManualFunctionsBlocking view = OpenBlocking(pendant);
                Tap(Toggle(view, "_picBoxWeldBlocked"));
                Tap(Toggle(view, "_picBoxTrackBlocked"));
                Press(view, view.ActionItem);

                Assert.Equal("[TRUE,FALSE,FALSE,FALSE]", Read("BlockWeldingInt"));
                Assert.Equal("[TRUE,FALSE,FALSE,FALSE]", Read("BlockTrackingInt"));
                Assert.Equal(None, Read("BlockWeavingInt"));
                Assert.Equal(None, Read("BlockAllInt"));
                Assert.Empty(PendantDesktop.Find<ArcManualFunctionsBlocking>(pendant.Main));
                Assert.True(pendant.Main.BlockWelding && pendant.Main.BlockTracking);
                Assert.False(pendant.Main.BlockWeaving || pendant.Main.BlockAll);
            }
        }

        [Fact]
        public void AllDisablesTheOthersKeepingTheirStateAndCancelWritesNothing()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcManualFunctionsBlocking view = OpenBlocking(pendant);
                Control weld = Toggle(view, "_picBoxWeldBlocked");
                Control all = Toggle(view, "_picBoxAllBlocked");
                Tap(weld);
                Tap(all);
                Assert.All(Singles, name => Assert.False(Toggle(view, name).Enabled));
                Assert.True(Toggled(weld) && Toggled(all));
                Tap(all);
                Assert.All(Singles, name => Assert.True(Toggle(view, name).Enabled));
                Assert.True(Toggled(weld));

                Tap(all);
                Press(view, view.CancelItem);
                Assert.Empty(PendantDesktop.Find<ArcManualFunctionsBlocking>(pendant.Main));
                Assert.All(Arrays, name => Assert.Equal(None, Read(name)));
                Assert.False(pendant.Main.BlockWelding || pendant.Main.BlockAll);
            }
        }

        [Fact]
        public void TheUseForAllBoxWritesEveryWeldingRobot()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcManualFunctionsBlocking view = OpenBlocking(pendant);
                PendantDesktop.Find<CheckBox>(view).Single().Checked = true;
                Tap(Toggle(view, "_picBoxWeaveBlocked"));
                Press(view, Field<object>(view, "_miApply"));

                Assert.Equal("[TRUE,TRUE,FALSE,FALSE]", Read("BlockWeavingInt"));
                Assert.Equal(None, Read("BlockWeldingInt"));
                Assert.True(view.BlockWeaving);
                Press(view, view.CancelItem);
            }
        }

        [Fact]
        public void AnInhibitInputReachesTheHeaderAtOnceAndOpeningBlockingShowsTheNotice()
        {
            using (var pendant = new PendantDesktop())
            using (var controller = new Controller())
            using (Signal input = controller.IOSystem.GetSignal("diWeldInhib1_1"))
            {
                try
                {
                    input.SignalValue = 1;
                    Assert.True(pendant.Main.BlockWelding);
                    Assert.False(pendant.Main.BlockWeaving);

                    OpenBlocking(pendant);
                    string notice = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings",
                        TafAssembly.Load("FlexPendantArcTexts.dll")).GetString("OPT560_BLK_TXT_SYSSIGBLOCK");
                    Assert.Contains(notice, pendant.Texts());
                    Assert.Equal(None, Read("BlockWeldingInt"));
                }
                finally
                {
                    input.SignalValue = 0;
                }
                Assert.False(pendant.Main.BlockWelding);
            }
        }

        [Fact]
        public void AutoModeWithoutAutoinhibClearsTheIconsGreysTuningAndBlockingAndClosesBlocking()
        {
            Write("BlockWeldingInt", "[TRUE,FALSE,FALSE,FALSE]");
            using (var pendant = new PendantDesktop())
            using (var controller = new Controller())
            {
                ArcViewMainApp main = pendant.Main;
                Control tuning = Field<Control>(main, "_picTuning");
                Control blocking = Field<Control>(main, "_picBlocking");
                Assert.True(main.BlockWelding);
                OpenBlocking(pendant);
                try
                {
                    controller.SetOperatingMode(ControllerOperatingMode.Auto);
                    Assert.False(main.BlockWelding);
                    Assert.Empty(PendantDesktop.Find<ArcManualFunctionsBlocking>(main));
                    Assert.False(tuning.Enabled || blocking.Enabled);
                }
                finally
                {
                    controller.SetOperatingMode(ControllerOperatingMode.Manual);
                }
                Assert.True(main.BlockWelding);
                Assert.True(tuning.Enabled && blocking.Enabled);
            }
        }

        /// <summary>Taps the desktop's Blocking button (ArcDesktopClicked) and returns the view it opened.</summary>
        private static ArcManualFunctionsBlocking OpenBlocking(PendantDesktop pendant)
        {
            Tap(Field<Control>(pendant.Main, "_picBlocking"));
            PendantDesktop.Pump();
            return PendantDesktop.Find<ArcManualFunctionsBlocking>(pendant.Main).Single();
        }

        /// <summary>Clicks the command-bar button that shows the menu item.</summary>
        private static void Press(Control dialog, object menuItem)
        {
            PendantDesktop.Find<Button>(dialog).Single(b => b.Tag == menuItem).PerformClick();
            PendantDesktop.Pump();
        }

        private static void Tap(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        private static Control Toggle(ArcManualFunctionsBlocking view, string field)
        {
            return Field<Control>(view, field);
        }

        private static bool Toggled(Control toggleButton)
        {
            return (bool)toggleButton.GetType().GetProperty("Toggled").GetValue(toggleButton);
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static string Read(string name)
        {
            using (Controller c = new Controller())
            using (RapidData rd = c.Rapid.GetRapidData(name))
            {
                return rd.Value.ToString();
            }
        }

        private static void Write(string name, string literal)
        {
            using (Controller c = new Controller())
            using (RapidData rd = c.Rapid.GetRapidData(name))
            {
                IRapidData d = rd.Value;
                d.FillFromString(literal);
                rd.Value = d;
            }
        }
    }
}
