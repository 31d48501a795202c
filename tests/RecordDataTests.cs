using DRAVEVIO.Robotics.Processes.Arc;
using Xunit;

namespace TpsViewArc.Tests
{
    public class RecordDataTests
    {
        [Fact]
        public void WeaveDataReadsBackWhatItWrites()
        {
            var wv = new WeaveData();
            wv.FillFromString("[0,0,2,4.5,0,0,0,0,0,0,0,0.5,4,0,0]");
            Assert.Equal("[0,0,2,4.5,0,0,0,0,0,0,0,0.5,4,0,0]", wv.ToString());
        }
    }
}
