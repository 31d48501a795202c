/*
 * Drives the choice of welding robot through the pendant desktop, from the robot selection view
 * and from the drop-down in the tuning view. It checks both ActiveWeldIRB in the controller state
 * and what the views show. The tests tap rows and buttons as a user would and read RAPID data
 * through Datum. Because every Controller shares one state, a finally block restores T_ROB1, and
 * the second test also writes back the wd1 and wv1 it read first.
 */
using System.Linq;
using DRAVEVIO.Robotics.Processes.Arc;
using Xunit;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// Choosing the welding robot with the shipped two-robot MRS state: T_ROB1/ROB_1 active (wd1, wv1
    /// first in its lists), T_ROB2/ROB_2 with wd4 (voltage 26) and wv3 (width 3). Each test makes
    /// T_ROB1 the active robot again through the program's own SetActiveWeldTask.
    /// </summary>
    public class RobotSelectionTests
    {
        [Fact]
        public void SelectWeldingRobotWritesTheChosenTaskOnOkAndNothingOnCancel()
        {
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewSelectMechUnit view = pendant.Open<ArcViewSelectMechUnit>("_picSelectWeldRobot");
                    TapRow(view, "ROB_2");
                    PendantDesktop.Press(view, view.CancelItem);
                    // Cancel must leave ActiveWeldIRB at T_ROB1 even though ROB_2 was tapped; the
                    // RAPID string value comes back with its quotes.
                    Assert.Equal("\"T_ROB1\"", Datum.Read("ActiveWeldIRB"));

                    // Open ends with Single, so this second open succeeds only if Cancel closed
                    // the first view.
                    view = pendant.Open<ArcViewSelectMechUnit>("_picSelectWeldRobot");
                    TapRow(view, "ROB_2");
                    PendantDesktop.Press(view, view.ActionItem);
                    Assert.Equal("\"T_ROB2\"", Datum.Read("ActiveWeldIRB"));
                    Assert.Empty(PendantDesktop.Find<ArcViewSelectMechUnit>(pendant.Main));
                    // The main view reports the mechanical unit name ROB_2, while the stored value
                    // is the task name T_ROB2.
                    Assert.Equal("ROB_2", pendant.Main.WeldingRobot);
                }
            }
            finally
            {
                PendantDesktop.RestoreRobot();
            }
        }

        [Fact]
        public void DropDownRobotChangeInTuningLoadsTheNewRobotAndLeavesThePreviousRobotsData()
        {
            // These are read before any view opens so the test can prove they stay untouched and
            // put them back afterwards.
            string wd1 = Datum.Read("wd1");
            string wv1 = Datum.Read("wv1");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewTuning tuning = pendant.Open<ArcViewTuning>("_picTuning");
                    // 20 is the voltage of T_ROB1's data in the Present column before the switch.
                    Assert.Equal("20", Present(tuning, "_weldDataListView", "Voltage"));

                    MasterDlgDropDownControl header = PendantDesktop.Find<MasterDlgDropDownControl>(tuning).Single();
                    PendantDesktop.Tap(header);
                    // Only visible items count, and the one whose Tag is the unit name ROB_2 is
                    // tapped.
                    PendantDesktop.Tap(PendantDesktop.Find<MasterDlgDropDownItemControl>(header).Single(i => i.Visible && (string)i.Tag == "ROB_2"));
                    PendantDesktop.Pump();

                    Assert.Equal("\"T_ROB2\"", Datum.Read("ActiveWeldIRB"));
                    Assert.Equal("ROB_2", tuning.WeldingRobot);
                    // 26 and 3 are the voltage of wd4 and the weave width of wv3, so the lists now
                    // show T_ROB2's data.
                    Assert.Equal("26", Present(tuning, "_weldDataListView", "Voltage"));
                    Assert.Equal("3", Present(tuning, "_weaveDataListView", "Weave width"));
                    Assert.Equal(wd1, Datum.Read("wd1"));
                    Assert.Equal(wv1, Datum.Read("wv1"));
                }
            }
            finally
            {
                PendantDesktop.RestoreRobot();
                // Writing the saved literals back undoes any change the tuning view may have made.
                Datum.Write(wd1, "wd1");
                Datum.Write(wv1, "wv1");
            }
        }

        /// <summary>Taps the list row that shows the robot's name (ItemActivate).</summary>
        private static void TapRow(ArcViewSelectMechUnit view, string robot)
        {
            PendantDesktop.TapRow(PendantDesktop.Find<TpsListView>(view).Single(), robot);
        }

        /// <summary>The Present column of the named row in one of the tuning view's lists.</summary>
        private static string Present(ArcViewTuning tuning, string list, string row)
        {
            TpsListView view = Reflect.Field<TpsListView>(tuning, list);
            // SubItems[2] is the Present column; Single throws if the row text is missing or
            // appears twice.
            return view.Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().Single(i => i.Text == row).SubItems[2].Text;
        }
    }
}
