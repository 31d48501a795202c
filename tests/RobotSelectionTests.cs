using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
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
                    ArcViewSelectMechUnit view = OpenView<ArcViewSelectMechUnit>(pendant, "_picSelectWeldRobot");
                    TapRow(view, "ROB_2");
                    Press(view, view.CancelItem);
                    Assert.Equal("\"T_ROB1\"", Read("ActiveWeldIRB"));

                    view = OpenView<ArcViewSelectMechUnit>(pendant, "_picSelectWeldRobot");
                    TapRow(view, "ROB_2");
                    Press(view, view.ActionItem);
                    Assert.Equal("\"T_ROB2\"", Read("ActiveWeldIRB"));
                    Assert.Empty(PendantDesktop.Find<ArcViewSelectMechUnit>(pendant.Main));
                    Assert.Equal("ROB_2", pendant.Main.WeldingRobot);
                }
            }
            finally
            {
                RestoreRobot();
            }
        }

        [Fact]
        public void DropDownRobotChangeInTuningLoadsTheNewRobotAndLeavesThePreviousRobotsData()
        {
            string wd1 = Read("wd1");
            string wv1 = Read("wv1");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewTuning tuning = OpenView<ArcViewTuning>(pendant, "_picTuning");
                    Assert.Equal("20", Present(tuning, "_weldDataListView", "Voltage"));

                    MasterDlgDropDownControl header = PendantDesktop.Find<MasterDlgDropDownControl>(tuning).Single();
                    Tap(header);
                    Tap(PendantDesktop.Find<MasterDlgDropDownItemControl>(header).Single(i => i.Visible && (string)i.Tag == "ROB_2"));
                    PendantDesktop.Pump();

                    Assert.Equal("\"T_ROB2\"", Read("ActiveWeldIRB"));
                    Assert.Equal("ROB_2", tuning.WeldingRobot);
                    Assert.Equal("26", Present(tuning, "_weldDataListView", "Voltage"));
                    Assert.Equal("3", Present(tuning, "_weaveDataListView", "Weave width"));
                    Assert.Equal(wd1, Read("wd1"));
                    Assert.Equal(wv1, Read("wv1"));
                }
            }
            finally
            {
                RestoreRobot();
                Write("wd1", wd1);
                Write("wv1", wv1);
            }
        }

        /// <summary>Taps a desktop button (ArcDesktopClicked) and returns the view it opened.</summary>
        private static T OpenView<T>(PendantDesktop pendant, string button) where T : Control
        {
            Tap(Field<Control>(pendant.Main, button));
            PendantDesktop.Pump();
            return PendantDesktop.Find<T>(pendant.Main).Single(v => v.GetType() == typeof(T));
        }

        /// <summary>Taps the list row that shows the robot's name (ItemActivate).</summary>
        private static void TapRow(ArcViewSelectMechUnit view, string robot)
        {
            TpsListView list = PendantDesktop.Find<TpsListView>(view).Single();
            int index = list.Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().ToList().FindIndex(i => i.Text == robot);
            Rectangle row = (Rectangle)typeof(TpsListView).GetMethod("GetItemBounds", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(list, new object[] { index });
            Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, row.X + 10, row.Y + row.Height / 2, 0));
            PendantDesktop.Pump();
        }

        /// <summary>The Present column of the named row in one of the tuning view's lists.</summary>
        private static string Present(ArcViewTuning tuning, string list, string row)
        {
            TpsListView view = Field<TpsListView>(tuning, list);
            return view.Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().Single(i => i.Text == row).SubItems[2].Text;
        }

        /// <summary>Clicks the command-bar button that shows the menu item.</summary>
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

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void RestoreRobot()
        {
            using (ArcSystemData data = new ArcSystemData())
            {
                data.SetActiveWeldTask("T_ROB1");
            }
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
