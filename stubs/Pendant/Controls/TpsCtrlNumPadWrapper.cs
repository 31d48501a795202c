// Stand-in for the pendant's application framework: the numeric keypad pop-up.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// A keypad that edits the Text of Target: digits, '.', '-', backspace, OK and Cancel. OK is
    /// accepted only for a number within Min..Max (the limits that were set); after OK or Cancel
    /// the pad hides and raises Closed with DialogResult set.
    /// </summary>
    public class TpsCtrlNumPadWrapper : TpsControl
    {
        private const int KeyWidth = 76;
        private const int KeyHeight = 40;
        private const int Gap = 4;

        private readonly Label _limits;
        private readonly Label _status;
        private double _min;
        private double _max;
        private bool _minSet;
        private bool _maxSet;
        private DialogResult _dialogResult = DialogResult.None;

        public event EventHandler Closed;

        public TpsCtrlNumPadWrapper()
        {
            BackColor = Color.FromArgb(210, 214, 222);
            BorderStyle = BorderStyle.FixedSingle;

            _limits = new Label();
            _limits.Bounds = new Rectangle(Gap, Gap, 3 * KeyWidth + 2 * Gap, 22);
            _limits.Visible = false;
            Controls.Add(_limits);
            _status = new Label();
            _status.Bounds = new Rectangle(Gap, Gap + 22, 3 * KeyWidth + 2 * Gap, 22);
            _status.ForeColor = Color.Red;
            Controls.Add(_status);

            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", ".", "-" };
            int top = Gap + 48;
            for (int i = 0; i < keys.Length; i++)
            {
                AddKey(keys[i], i % 3, top + (i / 3) * (KeyHeight + Gap), 1, KeyClick);
            }
            top += 4 * (KeyHeight + Gap);
            AddKey("<-", 0, top, 3, BackspaceClick);
            top += KeyHeight + Gap;
            AddKey("OK", 0, top, 1, OkClick);
            AddKey("Cancel", 1, top, 2, CancelClick);

            Bounds = new Rectangle(380, 26, 3 * KeyWidth + 4 * Gap + 2, top + KeyHeight + Gap + 2);
        }

        /// <summary>The control whose Text the pad edits.</summary>
        public Control Target { get; set; }

        public double Min
        {
            get { return _min; }
            set { _min = value; _minSet = true; ShowLimits(); }
        }

        public double Max
        {
            get { return _max; }
            set { _max = value; _maxSet = true; ShowLimits(); }
        }

        public bool DisplayLimits
        {
            get { return _limits.Visible; }
            set { _limits.Visible = value; }
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }

        private void AddKey(string text, int column, int top, int span, EventHandler click)
        {
            System.Windows.Forms.Button key = new System.Windows.Forms.Button();
            key.Text = text;
            key.FlatStyle = FlatStyle.Flat;
            key.BackColor = Color.White;
            key.TabStop = false;
            key.Bounds = new Rectangle(Gap + column * (KeyWidth + Gap), top, span * KeyWidth + (span - 1) * Gap, KeyHeight);
            key.Click += click;
            Controls.Add(key);
        }

        private void ShowLimits()
        {
            _limits.Text = (_minSet ? "Min: " + _min.ToString(CultureInfo.InvariantCulture) : "")
                + (_maxSet ? "   Max: " + _max.ToString(CultureInfo.InvariantCulture) : "");
        }

        /// <summary>Types the key's character over the target's selection (or at its end).</summary>
        private void KeyClick(object sender, EventArgs e)
        {
            ((TextBoxBase)Target).SelectedText = ((Control)sender).Text;
            _status.Text = "";
        }

        private void BackspaceClick(object sender, EventArgs e)
        {
            TextBoxBase box = (TextBoxBase)Target;
            if (box.SelectionLength == 0 && box.SelectionStart > 0)
            {
                box.Select(box.SelectionStart - 1, 1);
            }
            box.SelectedText = "";
            _status.Text = "";
        }

        private void OkClick(object sender, EventArgs e)
        {
            double value;
            if (!double.TryParse(Target.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || (_minSet && value < _min) || (_maxSet && value > _max))
            {
                _status.Text = "Value not accepted";
                return;
            }
            Close(DialogResult.OK);
        }

        private void CancelClick(object sender, EventArgs e)
        {
            Close(DialogResult.Cancel);
        }

        private void Close(DialogResult result)
        {
            _dialogResult = result;
            Hide();
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }
    }
}
