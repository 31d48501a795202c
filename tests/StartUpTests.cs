using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;

namespace TpsViewArc.Tests
{
    public class StartUpTests
    {
        [Fact]
        public void DesktopOpensWithItsButtonsAndTheProgressWindowGoes()
        {
            using (var pendant = new PendantDesktop())
            {
                ArcViewMainApp main = pendant.Main;
                Assert.True(main.Visible);
                // Tuning, Blocking, Manual functions, Settings and, with two welding robots and
                // the MRS option, Select welding robot.
                Assert.Equal(5, main.MainPanel.Controls.OfType<TpsCtrlPicButtonEx>().Count(b => b.Visible));
                Assert.Empty(PendantDesktop.Find<ArcProgressWindow>(pendant.Window));
                Assert.Contains("ROB_1", pendant.Texts());
            }
        }
    }
}
