using System.IO;
using Xunit;

// The project keeps process-wide caches (ArcSystemData) over one controller state, and its views
// share one message loop, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TpsViewArc.Tests
{
    /// <summary>
    /// Runs what the start program does before the plug-in loads: the data files of src/ are found
    /// from the file-system root (README, MONO_IOMAP=all).
    /// </summary>
    public static class TestSetup
    {
        static TestSetup()
        {
            Directory.SetCurrentDirectory("/");
        }

        public static void Init()
        {
        }
    }
}
