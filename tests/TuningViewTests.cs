/*
 * The tests drive the Tuning view that the desktop opens by tapping list rows and pressing
 * command-bar items, both reached through private fields by reflection. They then compare the
 * shown columns with the RAPID data read back through Datum. Each test that changes data reads the
 * old value first and writes it back in a finally block, so a failed assert still leaves the
 * shipped state for the next test. This relies on the tests running one at a time, as the assembly
 * attribute sets.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Processes.Arc;
using Xunit;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using TpsListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// Offline weld and weave tuning (JOBS J1-J3) through the Tuning view that the desktop opens, on
    /// the shipped state: robot T_ROB1, arc system 1 in SI units, arc system 2 in US units. Every test
    /// puts back the data and the selected system it changed.
    /// </summary>
    public class TuningViewTests
    {
        [Fact]
        public void PlusRevertAndWeaveWidthAreWrittenToTheDataAndOkReturnsToTheDesktop()
        {
            // Kept as raw strings so the finally block can restore them exactly, whatever the test
            // changed.
            string wd1 = Datum.Read("wd1");
            string wv1 = Datum.Read("wv1");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewTuning tuning = pendant.Open<ArcViewTuning>("_picTuning");
                    // Plus and Minus act on the row last tapped, so the row must be selected
                    // first.
                    TapRow(tuning, "_weldDataListView", "Voltage");
                    Press(tuning, "cmdBarItemPlus");
                    // ivoltage_incr is 0.5: Tuning | Present | Origin.
                    Assert.Equal(new[] { "0.5", "20.5", "20" }, Row(tuning, "_weldDataListView", "Voltage"));
                    // Plus is written to the controller at once, not on OK: the present group
                    // holds 20.5 while the origin group keeps 20.
                    Assert.Equal("[10,10,[0,0,20.5,10,0,200,0,0,0],[0,0,20,10,0,200,0,0,0]]", Datum.Read("wd1"));

                    // Revert writes the origin values back over the present ones, so the datum
                    // again shows 20 in both groups.
                    Press(tuning, "cmdBarItemRevert");
                    Assert.Equal("[10,10,[0,0,20,10,0,200,0,0,0],[0,0,20,10,0,200,0,0,0]]", Datum.Read("wd1"));

                    // The tab is switched directly because the weave rows live in a second list
                    // that only this tab shows.
                    Reflect.Field<TabControl>(tuning, "_tabView").SelectedIndex = 1; // the Weave tuning tab
                    TapRow(tuning, "_weaveDataListView", "Weave width");
                    Press(tuning, "cmdBarItemPlus");
                    // One Plus step on Weave width shows up as the fourth value of wv1.
                    Assert.Equal("[0,0,2,4.5,0,0,0,0,0,0,0,0,4,0,0]", Datum.Read("wv1"));

                    // OK closes the view, after which the desktop must show the main view again.
                    Press(tuning, "cmdBarItemChangeRobot"); // the fifth button, OK
                    // No Tuning view may be left among the window's controls once OK has closed
                    // it.
                    Assert.DoesNotContain(PendantDesktop.Find<ArcViewTuning>(pendant.Window), v => v.GetType() == typeof(ArcViewTuning));
                    Assert.True(pendant.Main.Visible);
                    // OK saves the weave data again, and the value must stay as it was after the
                    // Plus step.
                    Assert.Equal("[0,0,2,4.5,0,0,0,0,0,0,0,0,4,0,0]", Datum.Read("wv1"));
                }
            }
            finally
            {
                Datum.Write(wd1, "wd1");
                Datum.Write(wv1, "wv1");
            }
        }

        [Fact]
        public void AWeaveDataThatCannotBeWrittenOnOkIsNamedInTheWarning()
        {
            // A second Controller is opened so its RapidData for wv1 can hook ValueChanged on the
            // same controller state that the view writes to.
            using (var pendant = new PendantDesktop())
            using (Controller c = new Controller())
            using (RapidData wv1 = c.Rapid.GetRapidData("wv1"))
            {
                // The controller refuses every write of wv1, the weave data loaded first.
                wv1.ValueChanged += delegate { throw new GeneralException("write refused"); };
                ArcViewTuning tuning = pendant.Open<ArcViewTuning>("_picTuning");
                Press(tuning, "cmdBarItemChangeRobot"); // OK saves both data sets
                // The warning is the localized format text with the data name filled in, so it
                // names wv1 and not the weld data.
                Assert.Contains(string.Format(PendantDesktop.Text("OPT560_AWDCL_TXT_ERR_WRITEVAR"), "wv1"), pendant.Texts());
            }
        }

        [Fact]
        public void SpeedAndWirefeedAreShownInUsUnitsAndWrittenInSI()
        {
            string wdSys2_1 = Datum.Read("wdSys2_1");
            // Arc system 2 must be active before the view opens, because the view picks its weld
            // data and units when it loads.
            Datum.Write("2", "nActWeldSystem");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewTuning tuning = pendant.Open<ArcViewTuning>("_picTuning");
                    Assert.Equal("wdSys2_1", Reflect.Field<Control>(tuning, "comboWeldData").Text);
                    // 10 mm/s = 23.62 ipm, 8 mm/s = 18.9 ipm; increments 1 and 2 mm/s = 2.36 and 4.72 ipm.
                    Assert.Equal(new[] { "0", "23.62", "23.62", "ipm" }, Row(tuning, "_weldDataListView", "Weld speed", 4));
                    Assert.Equal(new[] { "0", "18.9", "18.9", "ipm" }, Row(tuning, "_weldDataListView", "Wire feed", 4));

                    TapRow(tuning, "_weldDataListView", "Weld speed");
                    Press(tuning, "cmdBarItemPlus");
                    TapRow(tuning, "_weldDataListView", "Wire feed");
                    Press(tuning, "cmdBarItemPlus");
                    // The increments add in ipm: 23.62 + 2.36 = 25.98 and 18.9 + 4.72 = 23.62.
                    Assert.Equal(new[] { "2.36", "25.98", "23.62" }, Row(tuning, "_weldDataListView", "Weld speed"));
                    Assert.Equal(new[] { "4.72", "23.62", "18.9" }, Row(tuning, "_weldDataListView", "Wire feed"));

                    WeldData written = new WeldData();
                    written.FillFromString(Datum.Read("wdSys2_1"));
                    // The datum holds mm/s, so ipm is converted back: 25.98 * 25.4 / 60 = 10.998
                    // and 23.62 * 25.4 / 60 = 9.999, compared to three decimals.
                    Assert.Equal(25.98 * 25.4 / 60, written.WeldSpeed, 3);
                    Assert.Equal(23.62 * 25.4 / 60, written.MainArc.WireFeed, 3);
                    // Current is untouched by the speed and wire-feed steps and keeps its stored
                    // 180.
                    Assert.Equal(180f, written.MainArc.Current);
                }
            }
            finally
            {
                Datum.Write("1", "nActWeldSystem");
                Datum.Write(wdSys2_1, "wdSys2_1");
            }
        }

        [Fact]
        public void StepBelowZeroWeldSpeedIsRefusedAndTheDatumKeepsItsSpeed()
        {
            string wd1 = Datum.Read("wd1");
            // A weld speed of 0.5 makes one Minus step go below zero.
            Datum.Write("[0.5,0.5,[0,0,20,10,0,200,0,0,0],[0,0,20,10,0,200,0,0,0]]", "wd1");
            try
            {
                using (var pendant = new PendantDesktop())
                {
                    ArcViewTuning tuning = pendant.Open<ArcViewTuning>("_picTuning");
                    TapRow(tuning, "_weldDataListView", "Weld speed");
                    Press(tuning, "cmdBarItemMinus");
                    // The refused step leaves Tuning at 0 and Present and Origin at 0.5.
                    Assert.Equal(new[] { "0", "0.5", "0.5" }, Row(tuning, "_weldDataListView", "Weld speed"));
                    Assert.Equal("[0.5,0.5,[0,0,20,10,0,200,0,0,0],[0,0,20,10,0,200,0,0,0]]", Datum.Read("wd1"));
                }
            }
            finally
            {
                Datum.Write(wd1, "wd1");
            }
        }

        [Fact]
        public void SelectDataDialogHidesTheHeaderAndReturnsThePickedSymbol()
        {
            using (var pendant = new PendantDesktop())
            using (ArcDclWrapper wrapper = new ArcDclWrapper())
            {
                // As btnSelWeldData_Click does, with the symbols that LoadComboBoxes finds.
                RapidSymbol[] symbols = wrapper.GetDataByType("T_ROB1", "welddata", SymbolSearchMethod.Block);
                // Both types are internal, so they are looked up by full name, and the lookup
                // throws if either is missing.
                Type dialogType = typeof(ArcViewTuning).Assembly.GetType("DRAVEVIO.Robotics.Processes.Arc.SelectDataDialog", true);
                Type dataType = typeof(ArcViewTuning).Assembly.GetType("DRAVEVIO.Robotics.Processes.Arc.TuneDataType", true);
                // The dialog's constructor is not public; it takes the symbol array and the data
                // kind as an enum value.
                var dialog = (ArcCtrlMasterDlg_Input1)Activator.CreateInstance(dialogType, BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new object[] { symbols, Enum.Parse(dataType, "Welddata") }, null);
                bool closed = false;
                dialog.Closed += delegate { closed = true; };
                dialog.ShowMe(pendant.Main);
                PendantDesktop.Pump();
                // Pump lets the shown dialog finish its layout before the header drop-down is
                // checked.
                Assert.False(Reflect.Field<Control>(dialog, "_dropDown").Visible);

                PendantDesktop.Find<Button>(dialog).Single(b => b.Text == "OK").PerformClick(); // nothing selected: ignored
                Assert.False(closed);
                // The symbol list is the dialog's only TPS list view, and Single fails if there is
                // another.
                TpsListView list = PendantDesktop.Find<TpsListView>(dialog).Single();
                PendantDesktop.TapRow(list, "wd2");
                PendantDesktop.Find<Button>(dialog).Single(b => b.Text == "OK").PerformClick();
                Assert.True(closed);
                // Result and SelectedData are read by reflection because the dialog type is only
                // known at run time.
                Assert.Equal(DialogResult.OK, dialogType.GetProperty("Result").GetValue(dialog));
                Assert.Equal("wd2", ((RapidSymbol)dialogType.GetProperty("SelectedData").GetValue(dialog)).Name);
                dialog.Dispose();
            }
        }

        /// <summary>Taps the row that shows the text (ItemActivate).</summary>
        private static void TapRow(ArcViewTuning tuning, string list, string text)
        {
            // The list is a private field of the view, and TapRow fires its item activation for
            // the row with that text.
            PendantDesktop.TapRow(Reflect.Field<TpsListView>(tuning, list), text);
        }

        /// <summary>Clicks the command-bar button that shows the view's menu item.</summary>
        private static void Press(ArcViewTuning tuning, string menuItem)
        {
            // The menu item is passed as a plain object, and the desktop helper finds the button
            // that shows it.
            PendantDesktop.Press(tuning, Reflect.Field<object>(tuning, menuItem));
        }

        /// <summary>The Tuning, Present and Origin columns (and Unit with count 4) of the named row.</summary>
        private static string[] Row(ArcViewTuning tuning, string list, string text, int count = 3)
        {
            TpsListViewItem item = Reflect.Field<TpsListView>(tuning, list).Items.Cast<TpsListViewItem>().Single(i => i.Text == text);
            // SubItems[0] is the row's own text, so the columns are read from index 1 up to count.
            return Enumerable.Range(1, count).Select(c => item.SubItems[c].Text).ToArray();
        }
    }
}
