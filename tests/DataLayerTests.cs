/*
 * Exercises ArcSystemData, the tuning variables and ArcMasking directly, without opening any view,
 * and checks each result both through the data layer's getters and through the raw RAPID literals
 * that Datum reads. NewTuning builds the internal tuning class by reflection and binds it to one
 * symbol found by data type, and the tuning tests then read and write through ITune. The
 * conversion tests pin the SI to US factors with worked numbers, and the masking test checks that
 * rules switch with the arc system of the scope.
 */
using System;
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using Xunit;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// The data layer against the controller stand-in's shipped state (stubs/controller.xml): active weld
    /// task T_ROB1 (robot index 1), selected arc system 1 (SI units), arc system 2 in US units. Every test
    /// that writes puts back what it changed.
    /// </summary>
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            // xUnit makes a new instance for each test, so Init runs before every test.
            TestSetup.Init();
        }

        private static WeldData ParseWeldData(string literal)
        {
            // Parses a RAPID welddata literal so that single components can be compared instead of
            // whole strings.
            WeldData wd = new WeldData();
            wd.FillFromString(literal);
            return wd;
        }

        [Fact]
        public void BlockingFlagsOfRobot2LandInItem2OfTheBlockArrays()
        {
            string[] arrays = { "BlockWeldingInt", "BlockWeavingInt", "BlockTrackingInt", "BlockAllInt" };
            using (ArcSystemData asd = new ArcSystemData())
            {
                // Robot 2 is reached through its task name; its flags must land in item 2 of each
                // array.
                MechanicalUnit rob2 = asd.GetWeldingRobot("T_ROB2");
                try
                {
                    asd.SetBlockWelding(rob2, true);
                    asd.SetBlockWeaving(rob2, true);
                    asd.SetBlockTracking(rob2, true);
                    asd.SetBlockAll(rob2, true);
                    foreach (string name in arrays)
                    {
                        Assert.Equal("TRUE", Datum.ReadItem(name, 2));
                        Assert.Equal("FALSE", Datum.ReadItem(name, 1));
                    }
                    Assert.True(asd.GetBlockWelding(rob2));
                    Assert.True(asd.GetBlockWeaving(rob2));
                    Assert.True(asd.GetBlockTracking(rob2));
                    Assert.True(asd.GetBlockAll(rob2));
                    // The overload without a robot reads the active robot, item 1, which the
                    // writes to robot 2 must not touch.
                    Assert.False(asd.GetBlockWelding()); // robot 1, the active one
                }
                finally
                {
                    // Cleared rather than restored, since the shipped state has every item FALSE.
                    asd.SetBlockWelding(rob2, false);
                    asd.SetBlockWeaving(rob2, false);
                    asd.SetBlockTracking(rob2, false);
                    asd.SetBlockAll(rob2, false);
                }
            }
        }

        [Fact]
        public void IncrementsAreWrittenAtActiveRobotAndSystemOnly()
        {
            using (ArcSystemData asd = new ArcSystemData())
            {
                // Six increments, each with its RAPID name and its setter and getter, which take
                // the arc system number.
                var increments = new (string Name, Action<int, double> Set, Func<int, double> Get)[]
                {
                    ("iweldspeed_incr", asd.SetIncrWeldSpeed, asd.GetIncrWeldSpeed),
                    ("iwirefeed_incr", asd.SetIncrWirefeed, asd.GetIncrWirefeed),
                    ("idistance_incr", asd.SetIncrDistance, asd.GetIncrDistance),
                    ("ivoltage_incr", asd.SetIncrVoltage, asd.GetIncrVoltage),
                    ("icontrol_incr", asd.SetIncrControl, asd.GetIncrControl),
                    ("icurrent_incr", asd.SetIncrCurrent, asd.GetIncrCurrent),
                };
                // Precondition for the item checks below: writes go to the active robot's row,
                // index 1.
                Assert.Equal(1, asd.GetActiveWeldingRobotIndex());
                foreach (var incr in increments)
                {
                    double old = incr.Get(2);
                    double otherSystem = incr.Get(1);
                    // ReadItem takes robot then system: this is robot 2's entry for system 2,
                    // which must not change.
                    string otherRobot = Datum.ReadItem(incr.Name, 2, 2);
                    try
                    {
                        incr.Set(2, 3.25);
                        Assert.Equal(3.25, incr.Get(2));
                        // Set(2, 3.25) lands at robot 1, system 2, written as the literal 3.25.
                        Assert.Equal("3.25", Datum.ReadItem(incr.Name, 1, 2));
                        Assert.Equal(otherSystem, incr.Get(1));
                        Assert.Equal(otherRobot, Datum.ReadItem(incr.Name, 2, 2));
                    }
                    finally
                    {
                        // Puts back the value read before the write, so each of the six increments
                        // ends as it started.
                        incr.Set(2, old);
                    }
                }
            }
        }

        [Fact]
        public void SelectedSystemAndActiveWeldTaskAreWrittenAndRead()
        {
            using (ArcSystemData asd = new ArcSystemData())
            {
                int system = asd.GetSelectedSystem();
                string task = asd.GetActiveWeldTask();
                Assert.Equal(1, system);
                Assert.Equal("T_ROB1", task);
                try
                {
                    asd.SetSelectedSystem(2);
                    asd.SetActiveWeldTask("T_ROB2");
                    // The system is stored as a num literal and the task as a quoted string
                    // literal.
                    Assert.Equal("2", Datum.Read("nActWeldSystem"));
                    Assert.Equal("\"T_ROB2\"", Datum.Read("ActiveWeldIRB"));
                    Assert.Equal(2, asd.GetSelectedSystem());
                    Assert.Equal("T_ROB2", asd.GetActiveWeldTask());
                    // The active robot and its index follow the active task: T_ROB2 gives ROB_2 at
                    // index 2.
                    Assert.Equal("ROB_2", asd.GetActiveWeldingRobot().Name);
                    Assert.Equal(2, asd.GetActiveWeldingRobotIndex());
                }
                finally
                {
                    // Restored in the reverse order of the writes.
                    asd.SetActiveWeldTask(task);
                    asd.SetSelectedSystem(system);
                }
            }
        }

        [Fact]
        public void UnitsComeFromTheConfigurationAndConvert()
        {
            using (ArcSystemData asd = new ArcSystemData())
            {
                Assert.Equal(new[] { "mm_s", "mm", "mm_s" }, new[] { asd.GetVelocityUnit(1), asd.GetLengthUnit(1), asd.GetFeedUnit(1) });
                Assert.Equal(new[] { "ipm", "inch", "ipm" }, new[] { asd.GetVelocityUnit(2), asd.GetLengthUnit(2), asd.GetFeedUnit(2) });
                // ARC1 names a shared ARC_SYSTEM_PROP; ARC2 has one ARC_ROB_PROP per robot.
                Awsysunit si = asd.GetAwSysUnit(1, "T_ROB2");
                Awsysunit us = asd.GetAwSysUnit(2, "T_ROB2");
                Assert.True(si.valid && us.valid);
                Assert.Equal("SI_UNITS ARC1_PROP", si.name + " " + si.system_name);
                Assert.Equal("US_UNITS ARC2_T_ROB2", us.name + " " + us.system_name);

                ArcSystemData.ConversionUnit speed = asd.GetConversionUnit(asd.GetVelocityUnit(2));
                ArcSystemData.ConversionUnit feed = asd.GetConversionUnit(asd.GetFeedUnit(2));
                ArcSystemData.ConversionUnit length = asd.GetConversionUnit(asd.GetLengthUnit(2));
                Assert.Equal(ArcSystemData.ConversionUnit.ipm, speed);
                // 10 mm/s is 10 × 60 / 25.4 = 23.62 ipm.
                Assert.Equal(23.62, asd.ConvertFromSI(10, speed), 2);
                // 100 ipm is 100 × 25.4 / 60 = 42.333 mm/s.
                Assert.Equal(42.33333, asd.ConvertToSI(100, feed), 5);
                // 50.8 mm is 50.8 / 25.4 = 2 inch.
                Assert.Equal(2.0, asd.ConvertFromSI(50.8, length), 10);
                // A round trip through the feed unit must give back the starting value to ten
                // decimals.
                Assert.Equal(12.5, asd.ConvertToSI(asd.ConvertFromSI(12.5, feed), feed), 10);
                // System 1 is in SI, so the conversion leaves 10 as it is.
                Assert.Equal(10.0, asd.ConvertFromSI(10, asd.GetConversionUnit(asd.GetVelocityUnit(1))));
            }
        }

        [Fact]
        public void WeldingRobotsAreFoundFromTheArcTasks()
        {
            using (ArcSystemData asd = new ArcSystemData())
            {
                MechanicalUnit[] robots = asd.GetWeldingRobots();
                // Sorted before comparing because the order of GetWeldingRobots is not asserted.
                Assert.Equal(new[] { "ROB_1 T_ROB1", "ROB_2 T_ROB2" }, robots.Select(r => r.Name + " " + r.Task).OrderBy(s => s));
                Assert.Equal("ROB_2", asd.GetWeldingRobot("T_ROB2").Name);
                // tAwSys_1 is an arc task but not a welding robot's task, so no robot is found for
                // it.
                Assert.Null(asd.GetWeldingRobot("tAwSys_1"));
                Assert.Equal(2, asd.GetWeldingRobotIndex("T_ROB2"));
                // Each robot maps to its own tAwSys_n task: only tAwSys_2 has backward feed off.
                Assert.True(asd.WirefeedBwdEnabled(asd.GetWeldingRobot("T_ROB1")));
                Assert.False(asd.WirefeedBwdEnabled(asd.GetWeldingRobot("T_ROB2")));
                Assert.True(asd.MrsArcOptionInstalled());
            }
        }

        // As ArcViewTuning does: RWArcTuningVariables (internal, so made by reflection) is created for the
        // selected system, queried, and handed a datum found by the system's welddata type in the task.
        private static ITune NewTuning(string dataType, string datum)
        {
            Type type = typeof(ITune).Assembly.GetType("DRAVEVIO.Robotics.Processes.Arc.RWArcTuningVariables", true);
            ITune tuning = (ITune)Activator.CreateInstance(type);
            // Queried once before binding, as the view does.
            tuning.QueryVariables();
            using (ArcDclWrapper wrapper = new ArcDclWrapper())
            {
                // First throws if no symbol of that type in T_ROB1 has the name, so a wrong datum
                // fails here.
                RapidSymbol symbol = wrapper.GetDataByType("T_ROB1", dataType, SymbolSearchMethod.Block).First(s => s.Name == datum);
                // The overload is picked by its parameter type; an exception inside NewWeldData
                // reaches the test wrapped in a TargetInvocationException.
                type.GetMethod("NewWeldData", new[] { typeof(RapidSymbol) }).Invoke(tuning, new object[] { symbol });
            }
            return tuning;
        }

        [Fact]
        public void TuningRowsFollowTheMaskingRules()
        {
            ITune tuning = NewTuning("welddata", "wd1");
            try
            {
                // System 1 uses voltage, wire feed and tuning (control), not current nor twin wire.
                string[] names = tuning.QueryVariables().Select(v => v.Name).OrderBy(n => n).ToArray();
                // Seven rows, compared sorted so the order of QueryVariables does not matter.
                Assert.Equal(new[] { "weave_bias", "weave_height", "weave_width", "weld_control", "weld_speed",
                    "weld_voltage", "weld_wirefeed" }, names);
            }
            finally
            {
                tuning.Dispose();
            }
        }

        [Fact]
        public void WriteVariableWritesTheWholeWelddataWithSpeedInSI()
        {
            string original = Datum.Read("T_ROB1", "wdSys2_1");
            using (ArcSystemData asd = new ArcSystemData())
            {
                // Set before NewTuning because the tuning object is created for the selected
                // system, whose welddata type here is welddata1.
                asd.SetSelectedSystem(2);
                ITune tuning = null;
                try
                {
                    tuning = NewTuning("welddata1", "wdSys2_1");
                    ITune.TuningVariable speed;
                    tuning.ReadVariable("weld_speed", out speed);
                    Assert.Equal("ipm", speed.Unit);
                    // The stored 10 mm/s shows as 23.62 ipm, since system 2 is in US units.
                    Assert.Equal(23.62, speed.Value);
                    speed.Value = 50;
                    tuning.WriteVariable(speed);

                    WeldData before = ParseWeldData(original);
                    WeldData written = ParseWeldData(Datum.Read("T_ROB1", "wdSys2_1"));
                    // 50 ipm is written back in SI: 50 × 25.4 / 60 = 21.1667 mm/s.
                    Assert.Equal(21.1667, written.WeldSpeed, 3);
                    // Only weld_speed changes: the org speed keeps its 10 mm/s and both arcs
                    // compare equal as literals.
                    Assert.Equal(10.0, written.OrgWeldSpeed, 2);
                    Assert.Equal(before.MainArc.ToString(), written.MainArc.ToString());
                    Assert.Equal(before.OrgArc.ToString(), written.OrgArc.ToString());
                }
                finally
                {
                    if (tuning != null)
                    {
                        tuning.Dispose();
                    }
                    // The datum is written back before the system is reset to 1, after the tuning
                    // object is disposed.
                    Datum.Write(original, "T_ROB1", "wdSys2_1");
                    asd.SetSelectedSystem(1);
                }
            }
        }

        [Fact]
        public void NegativeWeldSpeedIsRefused()
        {
            string original = Datum.Read("T_ROB1", "wd2");
            ITune tuning = NewTuning("welddata", "wd2");
            try
            {
                ITune.TuningVariable speed;
                tuning.ReadVariable("weld_speed", out speed);
                Assert.Equal(8.0, speed.Value);
                speed.Value = -5;
                // A negative speed is refused: the variable keeps 8.0 and the stored welddata
                // still holds 8.
                tuning.WriteVariable(speed);
                Assert.Equal(8.0, speed.Value);
                Assert.Equal(8f, ParseWeldData(Datum.Read("T_ROB1", "wd2")).WeldSpeed);
            }
            finally
            {
                tuning.Dispose();
                Datum.Write(original, "T_ROB1", "wd2");
            }
        }

        [Fact]
        public void MasksAndUnitsFollowTheArcSystemOfTheScope()
        {
            RapidDataDefinition welddata;
            using (Controller c = new Controller())
            using (RapidData rd = c.Rapid.GetRapidData("T_ROB1", "wd1"))
            {
                welddata = rd.GetDataTypeDefinition();
            }
            RapidDataDefinition weldSpeed = welddata.Components.First(d => d.Name == "weld_speed");
            RapidDataDefinition mainArc = welddata.Components.First(d => d.Name == "main_arc");
            RapidDataDefinition voltage = mainArc.Components.First(d => d.Name == "voltage");
            RapidDataDefinition current = mainArc.Components.First(d => d.Name == "current");

            // Saved so the flag can be put back after STARTUPREADY, leaving later tests the state
            // they had.
            bool dirty = XML._isDirty;
            ArcMasking masking = new ArcMasking();
            try
            {
                // As when a new command file is loaded: both scopes' rules are built here, not taken
                // from tables that another test cached.
                TafReflector.Raise("STARTUPREADY");
                // welddata belongs to system 1: voltage is shown, current hidden, speed in mm/s.
                masking.SetActiveScope("T_ROB1", "welddata");
                Assert.True(masking.FilterDataItem(voltage));
                Assert.False(masking.FilterDataItem(current));
                Assert.Equal("mm/s", masking.GetUnit(weldSpeed));

                // welddata1 belongs to system 2: the opposite mask and speed in ipm, with the same
                // component definitions.
                masking.SetActiveScope("T_ROB1", "welddata1");
                Assert.False(masking.FilterDataItem(voltage));
                Assert.True(masking.FilterDataItem(current));
                Assert.Equal("ipm", masking.GetUnit(weldSpeed));
            }
            finally
            {
                XML._isDirty = dirty;
                masking.Dispose();
            }
        }
    }
}
