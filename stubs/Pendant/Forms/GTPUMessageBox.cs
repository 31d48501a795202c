// Stand-in for the pendant's application framework: the non-blocking message box.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class MessageBoxEventArgs : EventArgs
    {
    }

    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    /// <summary>
    /// Shows a box (caption, icon, text, OK) on top of the owner's top-level window and returns at
    /// once; OK removes the box and calls the callback.
    /// </summary>
    public static class GTPUMessageBox
    {
        public static void Show(Control owner, MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            Console.Error.WriteLine("MessageBox: " + caption + ": " + text);
            Control host = null;
            if (owner != null && owner.Parent != null)
            {
                host = owner;
                while (host.Parent != null)
                {
                    host = host.Parent;
                }
            }
            else if (Application.OpenForms.Count > 0)
            {
                host = Application.OpenForms[0];
            }
            else
            {
                host = owner;
            }
            if (host == null)
            {
                return;
            }

            Panel box = new Panel();
            box.BorderStyle = BorderStyle.FixedSingle;
            box.BackColor = Color.White;
            int width = Math.Min(440, host.ClientSize.Width);

            Label captionLabel = new Label();
            captionLabel.Text = caption;
            captionLabel.Font = TpsFont.Font11b;
            captionLabel.ForeColor = Color.White;
            captionLabel.BackColor = Color.FromArgb(60, 70, 90);
            captionLabel.TextAlign = ContentAlignment.MiddleLeft;
            captionLabel.Bounds = new Rectangle(0, 0, width, 28);
            box.Controls.Add(captionLabel);

            int textLeft = 12;
            Icon systemIcon = IconOf(icon);
            if (systemIcon != null)
            {
                System.Windows.Forms.PictureBox picture = new System.Windows.Forms.PictureBox();
                picture.Image = systemIcon.ToBitmap();
                picture.Bounds = new Rectangle(12, 40, 32, 32);
                box.Controls.Add(picture);
                textLeft = 56;
            }

            Label textLabel = new Label();
            textLabel.Text = text;
            textLabel.Font = TpsFont.Font11;
            int textWidth = width - textLeft - 12;
            Size textSize = TextRenderer.MeasureText(text ?? "", textLabel.Font, new Size(textWidth, 0), TextFormatFlags.WordBreak);
            textLabel.Bounds = new Rectangle(textLeft, 40, textWidth, Math.Max(32, textSize.Height + 8));
            box.Controls.Add(textLabel);

            System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
            ok.Text = "OK";
            ok.FlatStyle = FlatStyle.Flat;
            ok.Bounds = new Rectangle(width - 112, textLabel.Bottom + 12, 100, 36);
            ok.Click += delegate
            {
                host.Controls.Remove(box);
                box.Dispose();
                if (callback != null)
                {
                    callback(owner != null ? (object)owner : box, new MessageBoxEventArgs());
                }
            };
            box.Controls.Add(ok);

            int height = Math.Min(ok.Bottom + 12, host.ClientSize.Height);
            box.Bounds = new Rectangle((host.ClientSize.Width - width) / 2, Math.Max(0, (host.ClientSize.Height - height) / 2), width, height);
            host.Controls.Add(box);
            box.BringToFront();
            box.Show();
        }

        private static Icon IconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    return SystemIcons.Error;
                case MessageBoxIcon.Exclamation:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Asterisk:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }
    }
}
