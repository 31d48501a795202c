// Stand-in for the pendant's application framework: the full-screen dialog (title, main panel, command bar).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// A full-screen control: a 24 px title showing Text, the MainPanel for the content and, at the
    /// bottom, a command bar with the Menu items and the Action (OK) and Cancel items when enabled.
    /// ShowMe lays it over a parent; CloseMe takes it away and raises Closed.
    /// </summary>
    public class GTPUMasterDialog : TpsControl
    {
        internal const int TitleHeight = 24;

        private readonly Label _title;
        private readonly Panel _mainPanel;
        private readonly CommandBar _commandBar;
        private readonly MenuItem _actionItem;
        private readonly MenuItem _cancelItem;
        private MainMenu _menu;
        private bool _actionItemEnabled;
        private bool _cancelItemEnabled;
        private bool _commandBarShown;
        private DialogResult _dialogResult = DialogResult.None;

        /// <summary>A band between the title and the MainPanel (the header labels of GTPUMasterDialog_Input1).</summary>
        internal Control Header;

        public event EventHandler Closed;

        public GTPUMasterDialog()
        {
            BackColor = Color.White;

            _title = new Label();
            _title.BackColor = Color.FromArgb(226, 230, 238);
            _title.ForeColor = Color.Black;
            _title.Font = TpsFont.CaptionFont;
            _title.TextAlign = ContentAlignment.MiddleLeft;
            _title.Padding = new Padding(4, 0, 0, 0);

            _mainPanel = new Panel();
            _mainPanel.BackColor = Color.White;

            _actionItem = new MenuItem();
            _actionItem.Text = "OK";
            _actionItem.DockToRight = true;
            _actionItem.Click += ActionItemClicked;
            _cancelItem = new MenuItem();
            _cancelItem.Text = "Cancel";
            _cancelItem.DockToRight = true;
            _cancelItem.Click += CancelItemClicked;

            _commandBar = new CommandBar();
            _commandBar.Visible = false;

            Controls.Add(_title);
            Controls.Add(_mainPanel);
            Controls.Add(_commandBar);
            Size = new Size(640, 390);
            ArrangeChildren();
        }

        public Panel MainPanel
        {
            get { return _mainPanel; }
        }

        public MainMenu Menu
        {
            get { return _menu; }
            set
            {
                if (_menu != null)
                {
                    _menu.ItemsChanged -= MenuItemsChanged;
                }
                _menu = value;
                if (_menu != null)
                {
                    _menu.ItemsChanged += MenuItemsChanged;
                }
                UpdateCommandBar();
            }
        }

        public MenuItem ActionItem
        {
            get { return _actionItem; }
        }

        public MenuItem CancelItem
        {
            get { return _cancelItem; }
        }

        public bool ActionItemEnabled
        {
            get { return _actionItemEnabled; }
            set { _actionItemEnabled = value; UpdateCommandBar(); }
        }

        public bool CancelItemEnabled
        {
            get { return _cancelItemEnabled; }
            set { _cancelItemEnabled = value; UpdateCommandBar(); }
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }

        /// <summary>Shows the dialog on top of parent, at its top left corner.</summary>
        public void ShowMe(Control parent)
        {
            parent.Controls.Add(this);
            Location = new Point(0, 0);
            BringToFront();
            Show();
        }

        /// <summary>Hides the dialog, takes it from its parent, then raises Closed (whose handler may dispose it).</summary>
        public void CloseMe()
        {
            Hide();
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        protected virtual void ActionItem_Click(object sender, EventArgs e)
        {
            _dialogResult = DialogResult.OK;
            CloseMe();
        }

        protected virtual void CancelItem_Click(object sender, EventArgs e)
        {
            _dialogResult = DialogResult.Cancel;
            CloseMe();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _title.Text = Text;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeChildren();
        }

        /// <summary>Stacks title, header band, MainPanel and (when it has items) the command bar.</summary>
        internal void ArrangeChildren()
        {
            int width = ClientSize.Width;
            int top = TitleHeight;
            _title.Bounds = new Rectangle(0, 0, width, TitleHeight);
            if (Header != null)
            {
                Header.Bounds = new Rectangle(0, top, width, Header.Height);
                top += Header.Height;
            }
            int bottom = ClientSize.Height;
            if (_commandBarShown)
            {
                bottom -= _commandBar.Height;
                _commandBar.Bounds = new Rectangle(0, bottom, width, _commandBar.Height);
            }
            _mainPanel.Bounds = new Rectangle(0, top, width, Math.Max(0, bottom - top));
        }

        private void UpdateCommandBar()
        {
            List<MenuItem> items = new List<MenuItem>();
            if (_menu != null)
            {
                items.AddRange(_menu.MenuItems.Items);
            }
            if (_actionItemEnabled)
            {
                items.Add(_actionItem);
            }
            if (_cancelItemEnabled)
            {
                items.Add(_cancelItem);
            }
            _commandBar.SetItems(items);
            _commandBarShown = items.Count > 0;
            _commandBar.Visible = _commandBarShown;
            ArrangeChildren();
        }

        private void MenuItemsChanged(object sender, EventArgs e)
        {
            UpdateCommandBar();
        }

        private void ActionItemClicked(object sender, EventArgs e)
        {
            ActionItem_Click(sender, e);
        }

        private void CancelItemClicked(object sender, EventArgs e)
        {
            CancelItem_Click(sender, e);
        }
    }

    /// <summary>A dialog with a header band of four labels (item type and item, description, action) above the MainPanel.</summary>
    public class GTPUMasterDialog_Input1 : GTPUMasterDialog
    {
        private readonly Label _labelItem;
        private readonly Label _labelItemType;
        private readonly Label _labelDescription;
        private readonly Label _labelAction;

        public GTPUMasterDialog_Input1()
        {
            Panel header = new Panel();
            header.BackColor = Color.FromArgb(244, 245, 248);
            header.Height = 76;
            _labelItemType = AddLabel(header, new Rectangle(4, 2, 200, 24), TpsFont.Font11);
            _labelItem = AddLabel(header, new Rectangle(208, 2, 428, 24), TpsFont.Font11b);
            _labelDescription = AddLabel(header, new Rectangle(4, 26, 632, 24), TpsFont.Font11);
            _labelAction = AddLabel(header, new Rectangle(4, 50, 632, 24), TpsFont.Font11b);
            Header = header;
            Controls.Add(header);
            ArrangeChildren();
        }

        public Label LabelItem
        {
            get { return _labelItem; }
        }

        public Label LabelItemType
        {
            get { return _labelItemType; }
        }

        public Label LabelDescription
        {
            get { return _labelDescription; }
        }

        public Label LabelAction
        {
            get { return _labelAction; }
        }

        private static Label AddLabel(Panel header, Rectangle bounds, Font font)
        {
            Label label = new Label();
            label.Bounds = bounds;
            label.Font = font;
            label.TextAlign = ContentAlignment.MiddleLeft;
            header.Controls.Add(label);
            return label;
        }
    }
}
