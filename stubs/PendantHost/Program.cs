// Stand-in start program: does what the pendant does for the plug-in (create the start-panel view, Install, show, Activate) and runs the controller console.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;

namespace PendantHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);

            // The plug-in finds its data files from its CodeBase with Windows path handling; under
            // Mono with MONO_IOMAP=all this resolves only from the file-system root (DESIGN.md).
            Environment.CurrentDirectory = Path.GetPathRoot(dir);

            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "Pendant";
            form.ClientSize = new Size(640, 480);

            Control view = CreateStartPanelView(Path.Combine(dir, "TpsViewArc.dll"));
            ((ITacSetup)view).Install(null, null);
            view.Location = new Point(0, 0);
            view.Size = new Size(640, 390);
            form.Controls.Add(view);
            ((ITacActivation)view).Activate();

            // The console marshals its commands with form.Invoke, which needs the window handle.
            IntPtr handle = form.Handle;
            new ControllerConsole(form).Start();

            Application.Run(form);
            return 0;
        }

        /// <summary>
        /// Finds the type registered with TacStartPanelInfo in the plug-in assembly and creates the
        /// view type that the attribute names (assembly file and full type name).
        /// </summary>
        private static Control CreateStartPanelView(string pluginFile)
        {
            Assembly plugin = Assembly.LoadFrom(pluginFile);
            foreach (Type type in plugin.GetTypes())
            {
                object[] attributes = type.GetCustomAttributes(typeof(TacStartPanelInfoAttribute), false);
                if (attributes.Length == 0)
                {
                    continue;
                }
                TacStartPanelInfoAttribute info = (TacStartPanelInfoAttribute)attributes[0];
                string file = Path.Combine(Path.GetDirectoryName(pluginFile), info.AssemblyName);
                Type viewType = Assembly.LoadFrom(file).GetType(info.TypeFullName, true);
                return (Control)Activator.CreateInstance(viewType);
            }
            throw new InvalidOperationException("No TacStartPanelInfo type in " + pluginFile);
        }
    }
}
