/*
 * Checks ArcMasking, which decides which welddata and trackdata fields the program-data editor
 * shows, converts values between SI and the arc system's units, and filters value strings.
 * SetActiveScope picks the task and data type before any filtering or conversion. Results then
 * depend on the datum's arc system and units, its track_system field and a cached table of arc
 * system functions. Helpers read a datum's type definition and walk its components depth first,
 * and each test restores what it writes, including the cache flag XML._isDirty.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using Xunit;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// ArcMasking as the program-data editor calls it, against the shipped state: arc system 1 in SI
    /// units using voltage, arc system 2 in US units using current and not voltage; tr1 has
    /// track_system 1. Every test that writes puts back what it changed.
    /// </summary>
    public class MaskingTests
    {
        public MaskingTests()
        {
            // xUnit builds a new instance for each test, so the shared setup runs before every
            // test.
            TestSetup.Init();
        }

        private static RapidDataDefinition Definition(string task, string name)
        {
            // Only the type definition is kept; the RapidData is disposed once it has been read.
            using (RapidData rd = new RapidData(new RapidDataInfo(task, name)))
            {
                return rd.GetDataTypeDefinition();
            }
        }

        private static RapidDataDefinition Find(RapidDataDefinition record, string name)
        {
            foreach (RapidDataDefinition c in record.Components)
            {
                // Depth first: each component is checked by name, then its subcomponents, and the
                // first match or null is returned.
                RapidDataDefinition found = c.Name == name ? c : Find(c, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>What the editor lists: each visible leaf, depth first, as "name=display value unit".</summary>
        private static IEnumerable<string> VisibleLeaves(ArcMasking masking, RapidDataDefinition record)
        {
            // A hidden record is skipped whole, so none of its leaves appear.
            foreach (RapidDataDefinition c in record.Components.Where(masking.FilterDataItem))
            {
                if (c.BaseDataType.SymbolType == SymbolType.Record)
                {
                    foreach (string leaf in VisibleLeaves(masking, c))
                    {
                        yield return leaf;
                    }
                }
                else
                {
                    // TrimEnd drops the trailing space when the unit is empty, as in sched=0.
                    yield return (c.Name + "=" + masking.ConvertData(c, TpsProcessAdaptions.ConvertOperation.ConversionFromSI)
                        + " " + masking.GetUnit(c)).TrimEnd();
                }
            }
        }

        [Fact]
        public void EditorShowsAWelddataOfSystem2WithoutVoltageInUsUnits()
        {
            using (ArcMasking masking = new ArcMasking())
            {
                // wdSys2_1 belongs to arc system 2, so the voltage fields are gone and speeds
                // appear in ipm: 23.62 ipm is 10 mm/s and 18.9 ipm is 8 mm/s.
                masking.SetActiveScope("T_ROB1", "welddata1");
                Assert.Equal("[23.62,23.62,[0,0,18.9,0,180],[0,0,18.9,0,180]]",
                    masking.FilterValueString(new RapidDataInfo("T_ROB1", "wdSys2_1")));
                // Both inner arc records show the same five leaves, so the list appears twice.
                string[] arc = { "sched=0", "mode=0", "wirefeed=18.9 ipm", "control=0", "current=180" };
                Assert.Equal(new[] { "weld_speed=23.62 ipm", "org_weld_speed=23.62 ipm" }.Concat(arc).Concat(arc),
                    VisibleLeaves(masking, Definition("T_ROB1", "wdSys2_1")));
            }
        }

        [Fact]
        public void EntryIsConvertedToSiRoundedToFiveDecimalsInInvariantText()
        {
            RapidDataDefinition welddata = Definition("T_ROB1", "wdSys2_1");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (ArcMasking masking = new ArcMasking())
            {
                try
                {
                    // German culture uses a decimal comma, but the result must still use a point.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    masking.SetActiveScope("T_ROB1", "welddata1");
                    // 10 ipm = 4.2333.. mm/s, 8 ipm = 3.38666.. mm/s; voltage has no unit and stays as entered.
                    Assert.Equal("4.23333", masking.ConvertData(Find(welddata, "weld_speed"), TpsProcessAdaptions.ConvertOperation.ConversionToSI));
                    Assert.Equal("3.38667", masking.ConvertData(Find(welddata, "wirefeed"), TpsProcessAdaptions.ConvertOperation.ConversionToSI));
                    Assert.Equal("0", masking.ConvertData(Find(welddata, "voltage"), TpsProcessAdaptions.ConvertOperation.ConversionToSI));
                    // Under scope welddata the same field comes back unconverted as 10.
                    masking.SetActiveScope("T_ROB1", "welddata");
                    Assert.Equal("10", masking.ConvertData(Find(welddata, "weld_speed"), TpsProcessAdaptions.ConvertOperation.ConversionToSI));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void TrackSystemSelectsTheTrackingGroup()
        {
            // Each case rewrites only the first field; Substring(2) drops "[" and the one-digit
            // track_system from the original.
            string original = Datum.Read("T_ROB1", "tr1");
            string[] arcTrack = { "track_type", "gain_y", "gain_z", "weld_penetration", "track_bias", "min_weave", "max_weave", "min_speed", "max_speed" };
            string[] optTrack = { "joint_no", "filter", "seamoffs_y", "seamoffs_z", "seamadapt_y", "seamadapt_z", "track_mode" };
            RapidDataInfo tr1 = new RapidDataInfo("T_ROB1", "tr1");
            using (ArcMasking masking = new ArcMasking())
            {
                try
                {
                    masking.SetActiveScope("T_ROB1", "trackdata");
                    // track_system 1 shows the second group, 0 the first and 2 neither, and the
                    // value string shows a hidden group as [].
                    var cases = new[]
                    {
                        (System: "1", Value: "[1,FALSE,10,[],[2,3,0,0.5,0,0,1]]", Shown: optTrack),
                        (System: "0", Value: "[0,FALSE,10,[0,1,1,0,0,0,0,0,0],[]]", Shown: arcTrack),
                        (System: "2", Value: "[2,FALSE,10,[],[]]", Shown: new string[0]),
                    };
                    foreach (var c in cases)
                    {
                        // The same datum again, as when the editor shows it after a change.
                        Datum.Write("[" + c.System + original.Substring(2), "T_ROB1", "tr1");
                        Assert.Equal(c.Value, masking.FilterValueString(tr1));

                        RapidDataDefinition trackdata = Definition("T_ROB1", "tr1");
                        // track_system and store_path stay visible in every case.
                        Assert.True(masking.FilterDataItem(Find(trackdata, "track_system")));
                        Assert.True(masking.FilterDataItem(Find(trackdata, "store_path")));
                        Assert.Equal(c.Shown, arcTrack.Concat(optTrack).Where(n => masking.FilterDataItem(Find(trackdata, n))));
                    }
                }
                finally
                {
                    Datum.Write(original, "T_ROB1", "tr1");
                    masking.FilterDataItem(Find(Definition("T_ROB1", "tr1"), "track_system"));
                }
            }
        }

        [Fact]
        public void StartupReadyMakesTheRulesFollowTheArcSystemFunctions()
        {
            RapidDataDefinition voltage = Find(Definition("T_ROB1", "wd1"), "voltage");
            // The flag is saved and cleared so the cached table stays as it is until STARTUPREADY.
            bool dirty = XML._isDirty;
            // Index pair for robot 1, arc system 1 in aw_sys_func_int.
            int[] robot1System1 = { 1, 1 };
            using (Controller controller = new Controller())
            using (RapidData awSysFunc = controller.Rapid.GetRapidData("aw_sys_func_int"))
            using (ArcMasking masking = new ArcMasking())
            {
                IRapidData item = awSysFunc.ReadItem(robot1System1);
                string original = item.ToString();
                try
                {
                    XML._isDirty = false;
                    masking.SetActiveScope("T_ROB1", "welddata");
                    Assert.True(masking.FilterDataItem(voltage));

                    // uses_voltage is field 25 of aw_sys_func (no field holds a comma).
                    string[] fields = original.Trim('[', ']').Split(',');
                    Assert.Equal("TRUE", fields[25]);
                    fields[25] = "FALSE";
                    item.FillFromString("[" + string.Join(",", fields) + "]");
                    // The changed record is written to the controller, but the next scope still
                    // uses the cached table.
                    awSysFunc.WriteItem(item, robot1System1);

                    masking.SetActiveScope("T_ROB1", "welddata");
                    Assert.True(masking.FilterDataItem(voltage)); // the cached table

                    // After STARTUPREADY the next SetActiveScope uses the new value, so voltage is
                    // hidden.
                    TafReflector.Raise("STARTUPREADY");
                    masking.SetActiveScope("T_ROB1", "welddata");
                    Assert.False(masking.FilterDataItem(voltage));
                }
                finally
                {
                    item.FillFromString(original);
                    awSysFunc.WriteItem(item, robot1System1);
                    // Rebuild the cached table from the restored item.
                    XML._isDirty = true;
                    masking.SetActiveScope("T_ROB1", "welddata");
                    // The flag is restored only after the rebuild that needed it.
                    XML._isDirty = dirty;
                }
                // With the original record back, voltage is visible again.
                Assert.True(masking.FilterDataItem(voltage));
            }
        }
    }
}
