/*
 * Checks that the RAPID record types WeldData, WeaveData, SeamData, TrackData and AwSysData read a
 * RAPID literal with FillFromString and write it back unchanged with ToString. Each test fills a
 * new record from one literal, compares the written text with it, and then checks chosen fields,
 * nested arc records included. Where the literal holds TRUE or FALSE, the expected text first goes
 * through AsWritten.
 */
using DRAVEVIO.Robotics.Processes.Arc;
using Xunit;

namespace TpsViewArc.Tests
{
    public class RecordDataTests
    {
        // ToString writes booleans as True/False, so a RAPID TRUE/FALSE literal comes back in that spelling.
        private static string AsWritten(string rapidLiteral)
        {
            // For example, "[1,TRUE,-12.5]" becomes "[1,True,-12.5]"; literals without booleans
            // would pass through unchanged.
            return rapidLiteral.Replace("TRUE", "True").Replace("FALSE", "False");
        }

        [Fact]
        public void WeldDataWithNestedArcDataReadsBackWhatItWrites()
        {
            // The first bracketed group is MainArc (Mode -1 second, Current 250 sixth) and the
            // second is OrgArc (Schedule 5 first, Control2 3 last), so the asserts check that both
            // ends of a nested record land in the right fields.
            const string text = "[12.5,-3.25,[4,-1,22.5,13.75,-0.5,250,21.25,12.1,1.5],[5,2,-20,8.4,0.25,-180,19.5,-6.75,3]]";
            var wd = new WeldData();
            wd.FillFromString(text);
            Assert.Equal(text, wd.ToString());
            Assert.Equal(-3.25f, wd.OrgWeldSpeed);
            Assert.Equal(-1, wd.MainArc.Mode);
            Assert.Equal(250f, wd.MainArc.Current);
            Assert.Equal(5, wd.OrgArc.Schedule);
            Assert.Equal(3f, wd.OrgArc.Control2);
        }

        [Fact]
        public void WeaveDataReadsBackWhatItWrites()
        {
            const string text = "[1,2,4.5,-6.25,1.5,0.1,0.2,0.3,-15,7.5,-30,-0.75,6.5,2.5,0.25]";
            var wv = new WeaveData();
            wv.FillFromString(text);
            Assert.Equal(text, wv.ToString());
            Assert.Equal(-6.25f, wv.WeaveWidth);
            Assert.Equal(0.25f, wv.OrgWeaveBias);
        }

        [Fact]
        public void SeamDataReadsBackWhatItWrites()
        {
            // The four nested arc records sit among the scalars; the asserts read the first one
            // (IgnitionArc, Current 160) and the last one (BurnbackArc, Control2 -3), and
            // RollbackTime 0.4 is the scalar just before the last one.
            const string text = "[0.5,1.25,[1,2,18.5,9.75,-1.5,160,18,9,0.5],0.05,-2,15.5,0.75,3.5,"
                + "[2,0,20.5,11,1,180,20,10.5,-1],1.5,0.25,[3,1,21,12,-2.5,200,21.5,12.5,2],"
                + "0.125,0.4,[4,3,14.5,5,3.5,90,14,4.5,-3],2.75]";
            var sd = new SeamData();
            sd.FillFromString(text);
            Assert.Equal(text, sd.ToString());
            Assert.Equal(-2, sd.ScrapeStart);
            Assert.Equal(160f, sd.IgnitionArc.Current);
            Assert.Equal(0.4f, sd.RollbackTime);
            Assert.Equal(-3f, sd.BurnbackArc.Control2);
        }

        [Fact]
        public void TrackDataWithArcAndOptTrackReadsBackWhatItWrites()
        {
            // trackdata = [track_system, store_path, max_corr, arctrack (9 numbers), opttrack (7 numbers)].
            const string text = "[1,TRUE,-12.5,[2,0.75,-1.5,3.25,-0.5,1,8,5,25],[1,3,-0.25,0.5,1.5,-2,2]]";
            var td = new TrackData();
            td.FillFromString(text);
            Assert.Equal(AsWritten(text), td.ToString());
        }

        [Fact]
        public void AwSysDataReadsBackWhatItWritesIncludingQuotedNames()
        {
            // Booleans, numbers and two quoted names are mixed here, so one literal covers every
            // kind of value that AwSysData parses.
            const string text = "[TRUE,12.5,-0.75,3,FALSE,TRUE,2.25,-45,0.5,TRUE,FALSE,TRUE,FALSE,TRUE,TRUE,2,"
                + "FALSE,TRUE,FALSE,TRUE,FALSE,FALSE,TRUE,FALSE,TRUE,TRUE,FALSE,TRUE,FALSE,TRUE,FALSE,"
                + "1.5,0.25,-3.5,4,2.75,0.125,0.375,20,-7.5,0.6,1,40,0.0125,0.8,1.25,2,3,4,5.5,6.5,-90,"
                + "\"optSim\",\"AWC,1\",TRUE,FALSE,TRUE]";
            var aw = new AwSysData();
            aw.FillFromString(text);
            Assert.Equal(AsWritten(text), aw.ToString());
            Assert.Equal(3, aw.no_of_retries);
            Assert.Equal(2, aw.track_type);
            Assert.Equal(4, aw.schedport_type);
            Assert.Equal(1, aw.track_system);
            Assert.Equal(-90f, aw.cb_angle);
            // The quoted names keep their quotes; a comma inside one does not split it.
            Assert.Equal("\"optSim\"", aw.opt_device_name);
            Assert.Equal("\"AWC,1\"", aw.awc_device_name);
            Assert.True(aw.uses_mode);
            Assert.False(aw.cool_time_on);
            Assert.True(aw.CapAPTRSetupDone);
        }
    }
}
