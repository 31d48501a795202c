// Stand-in for the pendant's application framework: the picture push button and the group box.
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// An image push button: paints UpImage, and DownImage while the mouse button is held down on
    /// it. Until a Size is set it takes the size of UpImage.
    /// </summary>
    public class TpsCtrlPicButtonEx : TpsControl
    {
        private Image _upImage;
        private Image _downImage;
        private bool _pressed;
        private bool _sizeSet;
        private bool _autoSizing;

        public TpsCtrlPicButtonEx()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            _sizeSet = false;
        }

        public Image UpImage
        {
            get { return _upImage; }
            set
            {
                _upImage = value;
                if (!_sizeSet && value != null)
                {
                    _autoSizing = true;
                    Size = value.Size;
                    _autoSizing = false;
                }
                Invalidate();
            }
        }

        public Image DownImage
        {
            get { return _downImage; }
            set
            {
                _downImage = value;
                Invalidate();
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (!_autoSizing && (specified & BoundsSpecified.Size) != 0)
            {
                _sizeSet = true;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                _pressed = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_pressed)
            {
                _pressed = false;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Image image = _pressed && _downImage != null ? _downImage : _upImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, (Width - image.Width) / 2, (Height - image.Height) / 2, image.Width, image.Height);
            }
        }
    }

    /// <summary>A captioned frame around child controls.</summary>
    public class TpsCtrlGroupBox : GroupBox
    {
    }
}
