// Stand-in for the pendant's application framework: menus and the command bar that shows them as buttons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>A list of command-bar items.</summary>
    public class MainMenu
    {
        private readonly MenuItemCollection _menuItems;

        public MainMenu()
        {
            _menuItems = new MenuItemCollection(this);
        }

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }

        /// <summary>Raised when an item is added, so that a bar showing the menu renders it again.</summary>
        internal event EventHandler ItemsChanged;

        public class MenuItemCollection
        {
            private readonly MainMenu _menu;

            internal MenuItemCollection(MainMenu menu)
            {
                _menu = menu;
            }

            internal List<MenuItem> Items { get; } = new List<MenuItem>();

            public void Add(MenuItem item)
            {
                Items.Add(item);
                if (_menu.ItemsChanged != null)
                {
                    _menu.ItemsChanged(_menu, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>One command-bar button: text and/or image, width in pixels, left or right docked.</summary>
    public class MenuItem
    {
        private string _text = "";
        private Image _image;
        private int _width = 128;
        private bool _enabled = true;
        private bool _dockToRight;

        public event EventHandler Click;

        /// <summary>Raised when a shown property changes, so that the bar updates the item's button.</summary>
        internal event EventHandler Changed;

        public string Text
        {
            get { return _text; }
            set { _text = value ?? ""; OnChanged(); }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; OnChanged(); }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnChanged(); }
        }

        public bool DockToRight
        {
            get { return _dockToRight; }
            set { _dockToRight = value; OnChanged(); }
        }

        internal void PerformClick()
        {
            if (_enabled && Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A bar of buttons, one per menu item: left-docked items from the left, right-docked ones at the right.</summary>
    public class CommandBar : TpsControl
    {
        private MainMenu _menu;
        private readonly List<System.Windows.Forms.Button> _buttons = new List<System.Windows.Forms.Button>();

        public CommandBar()
        {
            Size = new Size(640, 43);
            BackColor = Color.FromArgb(210, 214, 222);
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
                MenuItemsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Replaces the buttons by one button per item, in this order.</summary>
        internal void SetItems(IEnumerable<MenuItem> items)
        {
            foreach (System.Windows.Forms.Button old in _buttons)
            {
                ((MenuItem)old.Tag).Changed -= ItemChanged;
                Controls.Remove(old);
                old.Dispose();
            }
            _buttons.Clear();
            foreach (MenuItem item in items)
            {
                System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                button.Tag = item;
                button.FlatStyle = FlatStyle.Flat;
                button.BackColor = Color.FromArgb(236, 238, 242);
                button.TextImageRelation = TextImageRelation.ImageBeforeText;
                button.TabStop = false;
                button.Click += ButtonClick;
                item.Changed += ItemChanged;
                _buttons.Add(button);
                Controls.Add(button);
                UpdateButton(button);
            }
            ArrangeButtons();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeButtons();
        }

        private void MenuItemsChanged(object sender, EventArgs e)
        {
            SetItems(_menu == null ? new List<MenuItem>() : _menu.MenuItems.Items);
        }

        private void ItemChanged(object sender, EventArgs e)
        {
            foreach (System.Windows.Forms.Button button in _buttons)
            {
                if (button.Tag == sender)
                {
                    UpdateButton(button);
                }
            }
            ArrangeButtons();
        }

        private static void UpdateButton(System.Windows.Forms.Button button)
        {
            MenuItem item = (MenuItem)button.Tag;
            button.Text = item.Text;
            button.Image = item.Image;
            button.Enabled = item.Enabled;
        }

        private void ArrangeButtons()
        {
            int left = 0;
            int right = ClientSize.Width;
            foreach (System.Windows.Forms.Button button in _buttons)
            {
                MenuItem item = (MenuItem)button.Tag;
                if (!item.DockToRight)
                {
                    button.Bounds = new Rectangle(left, 0, item.Width, ClientSize.Height);
                    left += item.Width;
                }
            }
            for (int i = _buttons.Count - 1; i >= 0; i--)
            {
                MenuItem item = (MenuItem)_buttons[i].Tag;
                if (item.DockToRight)
                {
                    right -= item.Width;
                    _buttons[i].Bounds = new Rectangle(right, 0, item.Width, ClientSize.Height);
                }
            }
        }

        private void ButtonClick(object sender, EventArgs e)
        {
            ((MenuItem)((Control)sender).Tag).PerformClick();
        }
    }
}
