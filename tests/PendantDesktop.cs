using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using TpsListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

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

        /// <summary>Taps a desktop button (ArcDesktopClicked) and returns the view of exactly type T it opened.</summary>
        public T Open<T>(string button) where T : Control
        {
            Tap(Reflect.Field<Control>(Main, button));
            Pump();
            // ArcViewExecuting, always there, is an ArcViewTuning too.
            return Find<T>(Main).Single(v => v.GetType() == typeof(T));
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

        /// <summary>A click on the control (its OnClick).</summary>
        public static void Tap(Control control)
        {
            Raise(control, "OnClick", EventArgs.Empty);
        }

        /// <summary>Calls one of Control's On* event methods (OnClick, OnMouseDown, OnMouseUp) on the control.</summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>Clicks the command-bar button that shows the menu item.</summary>
        public static void Press(Control dialog, object menuItem)
        {
            Find<Button>(dialog).Single(b => b.Tag == menuItem).PerformClick();
            Pump();
        }

        /// <summary>Taps the list row that shows the text (ItemActivate).</summary>
        public static void TapRow(TpsListView list, string text)
        {
            Rectangle row = list.Items.Cast<TpsListViewItem>().Single(i => i.Text == text).Bounds;
            Raise(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, row.X + 10, row.Y + row.Height / 2, 0));
            Pump();
        }

        /// <summary>Whether a toggle button is down.</summary>
        public static bool Toggled(Control button)
        {
            return (bool)button.GetType().GetProperty("Toggled").GetValue(button);
        }

        /// <summary>The plug-in's text with that key, from FlexPendantArcTexts.dll.</summary>
        public static string Text(string key)
        {
            return new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings",
                TafAssembly.Load("FlexPendantArcTexts.dll")).GetString(key);
        }

        /// <summary>
        /// The process shares one controller state, so the steps run in an application domain of
        /// their own whose controller reads the shipped state as edited (as ARC_CONTROLLER does for
        /// the start program). Returns what the steps left in the domain's "seen" data.
        /// </summary>
        public static string[] InOwnState(Action<XmlDocument> edit, CrossAppDomainDelegate steps)
        {
            string shipped = Path.Combine(Path.GetDirectoryName(typeof(Controller).Assembly.Location), "controller.xml");
            XmlDocument state = new XmlDocument();
            state.Load(shipped);
            edit(state);
            string file = Path.Combine(Path.GetTempPath(), "arc-state-" + Guid.NewGuid().ToString("N") + ".xml");
            state.Save(file);

            string before = Environment.GetEnvironmentVariable("ARC_CONTROLLER");
            AppDomain domain = null;
            try
            {
                Environment.SetEnvironmentVariable("ARC_CONTROLLER", file);
                domain = AppDomain.CreateDomain("own-state", null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(steps);
                return (string[])domain.GetData("seen");
            }
            finally
            {
                Environment.SetEnvironmentVariable("ARC_CONTROLLER", before);
                if (domain != null)
                {
                    AppDomain.Unload(domain);
                }
                File.Delete(file);
            }
        }

        /// <summary>Makes T_ROB1 the active welding robot again through the program's own SetActiveWeldTask.</summary>
        public static void RestoreRobot()
        {
            using (ArcSystemData data = new ArcSystemData())
            {
                data.SetActiveWeldTask("T_ROB1");
            }
        }

        public void Dispose()
        {
            Window.Close();
            Window.Dispose();
            Pump();
        }
    }

    /// <summary>RAPID data read and written through a new Controller (every Controller shares one state).</summary>
    public static class Datum
    {
        /// <summary>The value of the datum at the path: {name}, {task, name}, ...</summary>
        public static string Read(params string[] path)
        {
            using (Controller c = new Controller())
            using (RapidData rd = c.Rapid.GetRapidData(path))
            {
                return rd.Value.ToString();
            }
        }

        /// <summary>One item of an array datum.</summary>
        public static string ReadItem(string name, params int[] indices)
        {
            using (Controller c = new Controller())
            using (RapidData rd = c.Rapid.GetRapidData(name))
            {
                return rd.ReadItem(indices).ToString();
            }
        }

        /// <summary>Writes a RAPID literal to the datum at the path.</summary>
        public static void Write(string literal, params string[] path)
        {
            using (Controller c = new Controller())
            using (RapidData rd = c.Rapid.GetRapidData(path))
            {
                IRapidData d = rd.Value;
                d.FillFromString(literal);
                rd.Value = d;
            }
        }
    }

    /// <summary>Reads the views' private members.</summary>
    public static class Reflect
    {
        /// <summary>A non-public instance field that the owner's type or one of its base types declares.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return (T)f.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
