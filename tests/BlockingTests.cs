/*
 * Drives the Blocking view through PendantDesktop and checks two outputs for each action: the
 * Block*Int literals read back with Datum.Read, and the header flags on pendant.Main. The
 * constructor snapshots the four arrays after TestSetup.Init, and Dispose writes them back in the
 * same order. Private toggles and menu items are reached by field name through Reflect.Field. Two
 * tests also change controller state (an inhibit input, the operating mode) and undo it in finally
 * before their last asserts.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Processes.Arc;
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
        /// <summary>
        /// Order matters: _saved is filled in this order and Dispose pairs _saved[i] with
        /// Arrays[i]. Item n of each array belongs to welding robot n.
        /// </summary>
        private static readonly string[] Arrays = { "BlockWeldingInt", "BlockWeavingInt", "BlockTrackingInt", "BlockAllInt" };
        /// <summary>
        /// The toggles that the All toggle greys out; _picBoxAllBlocked itself is left out because
        /// it stays usable.
        /// </summary>
        private static readonly string[] Singles = { "_picBoxWeldBlocked", "_picBoxWeaveBlocked", "_picBoxTrackBlocked" };
        /// <summary>
        /// All four items FALSE, so no robot is blocked in that array.
        /// </summary>
        private const string None = "[FALSE,FALSE,FALSE,FALSE]";
        private readonly string[] _saved;

        public BlockingTests()
        {
            TestSetup.Init();
            // Runs after TestSetup.Init, so the snapshot holds the state this test starts from
            // rather than whatever a previous test left.
            _saved = Arrays.Select(name => Datum.Read(name)).ToArray();
        }

        public void Dispose()
        {
            // xUnit makes a new instance for each test and calls Dispose after it, so every test
            // gets its own snapshot and restore.
            for (int i = 0; i < Arrays.Length; i++)
            {
                Datum.Write(_saved[i], Arrays[i]);
            }
        }

        [Fact]
        public void WeldAndTrackToggledThenOkBlockTheActiveRobotAndShowInTheHeader()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcManualFunctionsBlocking view = pendant.Open<ArcManualFunctionsBlocking>("_picBlocking");
                PendantDesktop.Tap(Toggle(view, "_picBoxWeldBlocked"));
                PendantDesktop.Tap(Toggle(view, "_picBoxTrackBlocked"));
                PendantDesktop.Press(view, view.ActionItem);

                // Item 1 becomes TRUE because the active welding robot T_ROB1 has index 1; the
                // untouched weave and all arrays stay at None.
                Assert.Equal("[TRUE,FALSE,FALSE,FALSE]", Datum.Read("BlockWeldingInt"));
                Assert.Equal("[TRUE,FALSE,FALSE,FALSE]", Datum.Read("BlockTrackingInt"));
                Assert.Equal(None, Datum.Read("BlockWeavingInt"));
                Assert.Equal(None, Datum.Read("BlockAllInt"));
                // OK closes the view: no Blocking view is left under the main view.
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
                ArcManualFunctionsBlocking view = pendant.Open<ArcManualFunctionsBlocking>("_picBlocking");
                Control weld = Toggle(view, "_picBoxWeldBlocked");
                Control all = Toggle(view, "_picBoxAllBlocked");
                // Weld is switched on before All so the test can check that All keeps weld's state
                // while greying it out.
                PendantDesktop.Tap(weld);
                PendantDesktop.Tap(all);
                Assert.All(Singles, name => Assert.False(Toggle(view, name).Enabled));
                Assert.True(PendantDesktop.Toggled(weld) && PendantDesktop.Toggled(all));
                PendantDesktop.Tap(all);
                Assert.All(Singles, name => Assert.True(Toggle(view, name).Enabled));
                Assert.True(PendantDesktop.Toggled(weld));

                // All is switched on a second time so that Cancel is pressed with weld and all
                // toggled, and still nothing may reach the arrays.
                PendantDesktop.Tap(all);
                PendantDesktop.Press(view, view.CancelItem);
                Assert.Empty(PendantDesktop.Find<ArcManualFunctionsBlocking>(pendant.Main));
                Assert.All(Arrays, name => Assert.Equal(None, Datum.Read(name)));
                Assert.False(pendant.Main.BlockWelding || pendant.Main.BlockAll);
            }
        }

        [Fact]
        public void TheUseForAllBoxWritesEveryWeldingRobot()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcManualFunctionsBlocking view = pendant.Open<ArcManualFunctionsBlocking>("_picBlocking");
                // The view has exactly one CheckBox (Single throws otherwise); checking it extends
                // the write to every welding robot.
                PendantDesktop.Find<CheckBox>(view).Single().Checked = true;
                PendantDesktop.Tap(Toggle(view, "_picBoxWeaveBlocked"));
                // Apply writes without closing the view, unlike OK, so the test closes it with
                // Cancel at the end.
                PendantDesktop.Press(view, Reflect.Field<object>(view, "_miApply"));

                // Both items are TRUE, one for each welding robot.
                Assert.Equal("[TRUE,TRUE,FALSE,FALSE]", Datum.Read("BlockWeavingInt"));
                Assert.Equal(None, Datum.Read("BlockWeldingInt"));
                Assert.True(view.BlockWeaving);
                PendantDesktop.Press(view, view.CancelItem);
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
                    // No array is written for this: the header flag follows the input alone, which
                    // is why BlockWeldingInt stays None below.
                    input.SignalValue = 1;
                    Assert.True(pendant.Main.BlockWelding);
                    Assert.False(pendant.Main.BlockWeaving);

                    pendant.Open<ArcManualFunctionsBlocking>("_picBlocking");
                    // The expected notice is looked up by its resource id, so the check follows
                    // the installed text.
                    string notice = PendantDesktop.Text("OPT560_BLK_TXT_SYSSIGBLOCK");
                    Assert.Contains(notice, pendant.Texts());
                    Assert.Equal(None, Datum.Read("BlockWeldingInt"));
                }
                finally
                {
                    // Reset in finally so a failed assert never leaves the input set for later
                    // tests.
                    input.SignalValue = 0;
                }
                Assert.False(pendant.Main.BlockWelding);
            }
        }

        [Fact]
        public void AutoModeWithoutAutoinhibClearsTheIconsGreysTuningAndBlockingAndClosesBlocking()
        {
            // Written before the desktop is created, so the header shows the block from its first
            // read.
            Datum.Write("[TRUE,FALSE,FALSE,FALSE]", "BlockWeldingInt");
            using (var pendant = new PendantDesktop())
            using (var controller = new Controller())
            {
                ArcViewMainApp main = pendant.Main;
                Control tuning = Reflect.Field<Control>(main, "_picTuning");
                Control blocking = Reflect.Field<Control>(main, "_picBlocking");
                Assert.True(main.BlockWelding);
                pendant.Open<ArcManualFunctionsBlocking>("_picBlocking");
                try
                {
                    // With autoinhib_on FALSE, switching to Auto must clear the icon, close the
                    // open Blocking view and grey the tuning and blocking buttons.
                    controller.SetOperatingMode(ControllerOperatingMode.Auto);
                    Assert.False(main.BlockWelding);
                    Assert.Empty(PendantDesktop.Find<ArcManualFunctionsBlocking>(main));
                    Assert.False(tuning.Enabled || blocking.Enabled);
                }
                finally
                {
                    controller.SetOperatingMode(ControllerOperatingMode.Manual);
                }
                // The array was never cleared by Auto mode, so back in Manual the header shows the
                // block again; Dispose restores the array afterwards.
                Assert.True(main.BlockWelding);
                Assert.True(tuning.Enabled && blocking.Enabled);
            }
        }

        private static Control Toggle(ArcManualFunctionsBlocking view, string field)
        {
            // Fetches a private control of the view by its field name.
            return Reflect.Field<Control>(view, field);
        }
    }
}
