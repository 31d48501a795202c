/*
 * Shows four 24-pixel icons in one row, telling which arc functions are blocked. Each of the four
 * Block properties stores its flag and calls Invalidate, and OnPaint redraws from the flags. The
 * weld, weave and tracking icons appear when their own flag or BlockAll is set, and the last icon
 * appears only for BlockAll. The constructor loads the images and fixes the control size before
 * CalcPositions lays the slots out from left to right.
 */
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Taf.Base;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    public class ArcCtrlBlockingIndicator : TpsControl
    {
        /// <summary>
        /// As a field initializer, this runs before the constructor body, so the manager already
        /// exists when InitializeComponent asks it for the four images.
        /// </summary>
        TpsResourceManager _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));

        private bool _blockWelding = false;
        private bool _blockWeaving = false;
        private bool _blockTracking = false;
        private bool _blockAll = false;

        private Image _bitmapWeld;
        private Image _bitmapWeave;
        private Image _bitmapTrack;
        private Image _bitmapAll;
        
        private Point _weldPoint;
        private Point _weavePoint;
        private Point _trackPoint;
        private Point _allPoint;

        /// <summary>
        /// Every icon's top edge sits at this offset, which is 0 here. InitializeComponent makes
        /// the control only one icon tall, so a larger value would push the icons past the bottom
        /// edge.
        /// </summary>
        private int _iconSpacingVertical = 0;
        private int _iconSpacingHorizontal = 3;
        private int _iconSize = 24;

        public ArcCtrlBlockingIndicator()
        {
            InitializeComponent();
            CalcPositions();
        }

        public bool BlockWelding
        {
            get
            {
                return _blockWelding;
            }
            set
            {
                _blockWelding = value;
                Invalidate();
            }
        }
        public bool BlockWeaving
        {
            get
            {
                return _blockWeaving;
            }
            set
            {
                _blockWeaving = value;
                Invalidate();
            }
        }
        public bool BlockTracking
        {
            get
            {
                return _blockTracking;
            }
            set
            {
                _blockTracking = value;
                Invalidate();
            }
        }

        public bool BlockAll
        {
            get
            {
                return _blockAll;
            }
            set
            {
                _blockAll = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // BlockAll also lights the three single icons, so with it set all four slots are
            // filled whatever the other flags hold.
            if (_blockWelding || _blockAll)
            {
                // Only the top-left 24 by 24 pixels of the image are copied, unscaled, into the
                // slot, so a larger image is cropped.
                e.Graphics.DrawImage(_bitmapWeld, new Rectangle(_weldPoint.X, _weldPoint.Y, _iconSize, _iconSize),
                new Rectangle(0, 0, _iconSize, _iconSize), GraphicsUnit.Pixel);
            }
            if (_blockWeaving || _blockAll)
            {
                e.Graphics.DrawImage(_bitmapWeave, new Rectangle(_weavePoint.X, _weavePoint.Y, _iconSize, _iconSize),
                    new Rectangle(0, 0, _iconSize, _iconSize), GraphicsUnit.Pixel);
            }
            if (_blockTracking || _blockAll)
            {
                e.Graphics.DrawImage(_bitmapTrack, new Rectangle(_trackPoint.X, _trackPoint.Y, _iconSize, _iconSize),
                    new Rectangle(0, 0, _iconSize, _iconSize), GraphicsUnit.Pixel);
            }
            if (_blockAll)
            {
                e.Graphics.DrawImage(_bitmapAll, new Rectangle(_allPoint.X, _allPoint.Y, _iconSize, _iconSize),
                    new Rectangle(0, 0, _iconSize, _iconSize), GraphicsUnit.Pixel);
            }
            
            base.OnPaint(e);
        }

        /// <summary>
        /// Method for initializing components to the object.
        /// </summary>
        private void InitializeComponent()
        {
            _bitmapWeld = _tpsRm.GetImage("arcMiniBlockingWeld24.gif");
            _bitmapWeave = _tpsRm.GetImage("arcMiniBlockingWeave24.gif");
            _bitmapTrack = _tpsRm.GetImage("arcMiniBlockingTracking24.gif");
            _bitmapAll = _tpsRm.GetImage("arcMiniBlockingAll24.gif");

            Size = new Size(_iconSize * 4 + _iconSpacingHorizontal * 3, _iconSize);
            this.BackColor = Color.White;
        }

        /// <summary>
        /// Method for calculating x,y-position values.
        /// Here is the only place the offsets are taken into account, so
        /// changing the structure of the icon positions should only be done here.
        /// </summary>
        private void CalcPositions()
        {
            _weldPoint = new Point(0, _iconSpacingVertical);
            _weavePoint = new Point(_weldPoint.X + _iconSize + _iconSpacingHorizontal, _iconSpacingVertical);
            _trackPoint = new Point(_weavePoint.X + _iconSize + _iconSpacingHorizontal, _iconSpacingVertical);
            // With size 24 and spacing 3 the slots start at x 0, 27, 54 and 81. The last one ends
            // at 105, the width that InitializeComponent gives the control as 24*4 + 3*3.
            _allPoint = new Point(_trackPoint.X + _iconSize + _iconSpacingHorizontal, _iconSpacingVertical);
        }
    }
}
