// Stand-in for the pendant's application framework: the base control and the plain controls built on System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>Base of the pendant's controls: a plain user control.</summary>
    public class TpsControl : UserControl
    {
    }

    /// <summary>A label that wraps its text over several lines unless WordWrap is false.</summary>
    public class TpsLabel : Label
    {
        private bool _wordWrap = true;

        public bool WordWrap
        {
            get { return _wordWrap; }
            set
            {
                _wordWrap = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_wordWrap)
            {
                base.OnPaint(e);
                return;
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }
    }

    public class Button : System.Windows.Forms.Button
    {
    }

    public class CheckBox : System.Windows.Forms.CheckBox
    {
    }

    public class RadioButton : System.Windows.Forms.RadioButton
    {
    }

    public class PictureBox : System.Windows.Forms.PictureBox
    {
    }

    public class TabControl : System.Windows.Forms.TabControl
    {
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
    }

    /// <summary>A drop-down list; SelectedValue is the value of the selected ComboBoxItem.</summary>
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        public ComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public new object SelectedValue
        {
            get
            {
                ComboBoxItem item = SelectedItem as ComboBoxItem;
                return item == null ? null : item.Value;
            }
        }
    }

    /// <summary>A combo box entry: shows its text, carries a value.</summary>
    public class ComboBoxItem
    {
        private readonly string _text;

        public ComboBoxItem(string text, object value)
        {
            _text = text;
            Value = value;
        }

        internal object Value { get; private set; }

        public override string ToString()
        {
            return _text;
        }
    }
}
