using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Taf.Base;

namespace TpsViewArc.Tests
{
    /// <summary>
    /// Joins the plug-in as the start program does: ArcViewDesktop created, installed, added to a
    /// 640x480 window, activated and painted, which starts the application.
    /// </summary>
    public sealed class PendantDesktop : IDisposable
    {
        public readonly Form Window = new Form();
        public readonly ArcViewDesktop Desktop = new ArcViewDesktop();

        public PendantDesktop()
        {
            TestSetup.Init();
            Window.ClientSize = new Size(640, 480);
            ((ITacSetup)Desktop).Install(null, null);
            Desktop.Size = new Size(640, 390);
            Window.Controls.Add(Desktop);
            ((ITacActivation)Desktop).Activate();
            Window.Show();
            Desktop.Refresh();
            Pump();
        }

        /// <summary>The main view that the desktop shows once started.</summary>
        public ArcViewMainApp Main
        {
            get { return Find<ArcViewMainApp>(Desktop).Single(); }
        }

        /// <summary>Runs the queued window messages (BeginInvoke, paint).</summary>
        public static void Pump()
        {
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }

        /// <summary>Every control of type T under root, depth first.</summary>
        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T)
                {
                    yield return (T)c;
                }
                foreach (T inner in Find<T>(c))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>The texts of every visible label in the window (message boxes included).</summary>
        public IEnumerable<string> Texts()
        {
            return Find<Label>(Window).Where(l => l.Visible).Select(l => l.Text);
        }

        public void Dispose()
        {
            Window.Close();
            Window.Dispose();
            Pump();
        }
    }
}
