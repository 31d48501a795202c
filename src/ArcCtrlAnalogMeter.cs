using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Class for the sprutde and wire speed instrument.
    /// </summary>
    public class ArcCtrlAnalogMeter : System.Windows.Forms.Control
    {
        /// <summary>
        /// The needle is a four-point polygon. The scale sweeps 90 degrees, from 45 degrees left of
        /// vertical at MinLevel to 45 degrees right at MaxLevel.
        /// </summary>
        private const int _Points = 4;
        private const double _StartAngle = 45;
        private const double _EndAngle = 135;

        private double _minLevel = 0;
        private double _maxLevel = 100;
        private string _title = "Title";

        private Font _levelFont = TpsFont.Font12b;
        private Font _titleFont = TpsFont.Font14b;

        double _localMaxLevel;

        double _value;

        Image _image;
        Image _backgroundImage;
        Point _centerPoint;
        Pen _redPen;
        SolidBrush _solidBrushWhite;
        SolidBrush _solidBrushRed;
        Point[] _pointArr;
        Point[] _pointArrObject;

        double _hyp;
        int _xCoordTitleText;
        int _yCoordTitleText;
        int _xCoordMinLevelTxt;
        int _yCoordMinLevelTxt;
        int _xCoordMaxLevelTxt;
        int _yCoordMaxLevelTxt;
        double _increment;

        /// <summary>
        /// Constructor
        /// </summary>
        public ArcCtrlAnalogMeter()
        {
            InitializeComponent();
            // Value may run 10% past MaxLevel so the needle can overshoot the max mark. With the
            // default 0..100 the clamp is 110.
            _localMaxLevel = _maxLevel * 1.1;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ArcCtrlAnalogMeter()
        {
            // Called with false, so the brushes, pen and buffer are left to the collector.
            Dispose(false);
        }

        /// <summary>
        /// The dispose pattern dispose method
        /// </summary>
        /// <param name="disposing">true if the object is to be disposed, false if it is
        /// disposed by the Garbage Collector</param>
        protected override void Dispose( bool disposing )
        {
            try
            {
                if(disposing)
                {
                    if (_solidBrushRed != null)
                    {
                        _solidBrushRed.Dispose();
                        _solidBrushRed = null;
                    }
                    if (_solidBrushWhite != null)
                    {
                        _solidBrushWhite.Dispose();
                        _solidBrushWhite = null;
                    }
                    if(_redPen != null)
                    {
                        _redPen.Dispose();
                        _redPen = null;
                    }
                    if (_backgroundImage != null)
                    {
                        _backgroundImage.Dispose();
                        _backgroundImage  = null;
                    }
                }
                base.Dispose( disposing );
            }
            catch(Exception ex)
            {
				// Failures during dispose are traced and not rethrown.
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// Property that gets and sets the meter image
        /// </summary>
        [DefaultValue(null)]
        public Image Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                // The control never disposes Image; the caller keeps ownership of it.
                UpdateBasicValues();
            }
        }
        
        /// <summary>
        /// Method overridden to resize the background image as the control is resized
        /// </summary>
        /// <param name="e">Event details</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_backgroundImage != null)
            {
                _backgroundImage.Dispose();
                _backgroundImage = null;
            }
            // The buffer always matches the control size. The old bitmap is disposed first so its
            // GDI memory is freed before the new one is made. A control without area gets none.
            if (Width > 0 && Height > 0)
            {
                _backgroundImage = new Bitmap(Width, Height);
            }
            UpdateBasicValues();
        }

        /// <summary>
        /// Property that gets and sets the current value of the meter
        /// </summary>
        [DefaultValue(0d)]
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // UpdateValue overwrites the stored value with the clamped one, so Value reads
                // back the clamped number.
                UpdateValue();
            }
        }

        /// <summary>
        /// Property that gets and sets the minimum level of the meter scale
        /// </summary>
        [DefaultValue(0d)]
        public double MinLevel
        {
            get
            {
                return _minLevel;
            }
            set
            {
                _minLevel = value;
                UpdateBasicValues();
            }
        }

        /// <summary>
        /// Property that gets and sets the maximum level of the meter scale
        /// </summary>
        [DefaultValue(100d)]
        public double MaxLevel
        {
            get
            {
                return _maxLevel;
            }
            set
            {
                _maxLevel = value;
                // This uses _minLevel as it is at this moment, and MinLevel does not recompute it,
                // so set MinLevel before MaxLevel. The clamp lies 10 % of the span above the top:
                // 0..200 gives 220, 100..400 gives 430.
                _localMaxLevel = _minLevel + (_maxLevel - _minLevel) * 1.1;
                UpdateBasicValues();
            }
        }

        /// <summary>
        /// Property that gets and sets the title, displayed under the meter scale
        /// </summary>
        [DefaultValue("Title")]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                UpdateBasicValues();
            }
        }

        /// <summary>
        /// Property that gets and sets the font used to draw the title
        /// </summary>
        public Font TitleFont
        {
            get
            {
                return _titleFont;
            }
            set
            {
                _titleFont = value;
                UpdateBasicValues();
            }
        }

        /// <summary>
        /// Property that gets and sets the font used to draw the scale
        /// </summary>
        public Font LevelFont
        {
            get
            {
                return _levelFont;
            }
            set
            {
                _levelFont = value;
                UpdateBasicValues();
            }
        }

        /// <summary>
        /// Initialized the control
        /// </summary>
        private void InitializeComponent()
        {
            _solidBrushWhite = new SolidBrush(Color.White);
            _solidBrushRed = new SolidBrush(Color.Red);
            _redPen = new Pen(Color.Red);
            _pointArr = new Point[_Points];
            _pointArrObject = new Point[_Points];
        }
        
		/// <summary>
		/// Left empty so the control is not erased before OnPaint, which would flicker. The
		/// background is cleared inside the buffer instead.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
			// Do nothing - this is done in OnPaint method
		}

        protected override void OnPaint( PaintEventArgs e)
        {
            if (_backgroundImage != null)
            {
                // Everything is drawn into the buffer and copied to the screen in one call. Before
                // the first resize there is no buffer, so drawing goes straight to the screen.
                using (Graphics g = Graphics.FromImage(_backgroundImage))
                {
                    g.Clear(BackColor);
                    OnPaint(g);
                    e.Graphics.DrawImage(_backgroundImage, 0, 0);
                }
            }
            else
            {
                OnPaint(e.Graphics);
            }
        }
        
        private void OnPaint(Graphics graphics)
        {
            if (_image != null)
            {
                // The image is drawn at its own size from the top-left corner and is not scaled to
                // the control.
                graphics.DrawImage(_image, 0, 0);
            }
            else
            {
                graphics.Clear(BackColor);
            }

            SizeF curSize = graphics.MeasureString(_maxLevel.ToString(), _levelFont);
            // Right-aligns the max label so its right margin equals the min label's left margin.
            _xCoordMaxLevelTxt = Size.Width - _xCoordMinLevelTxt - (int)(curSize.Width);
            _yCoordMaxLevelTxt = _yCoordMinLevelTxt;

            curSize = graphics.MeasureString(_title, _titleFont);
            _xCoordTitleText = (int)(_centerPoint.X - curSize.Width / 2);
            _yCoordTitleText = (int)(_centerPoint.Y * 0.11f);

            graphics.DrawString(_minLevel.ToString(), _levelFont, _solidBrushWhite,
                    _xCoordMinLevelTxt, _yCoordMinLevelTxt);

            graphics.DrawString(_maxLevel.ToString(), _levelFont, _solidBrushWhite,
                            _xCoordMaxLevelTxt, _yCoordMaxLevelTxt);

            graphics.DrawString(_title, _titleFont, _solidBrushWhite,
                        _xCoordTitleText, _yCoordTitleText);

            // Drawn last so the needle stays on top of the labels.
            graphics.FillPolygon(_solidBrushRed, _pointArr);
        }

        /// <summary>
        /// Calculates the correct control area
        /// </summary>
        private void UpdateValue()
        {
            // check if the minLevel and the maxLevel is correct

            if (_localMaxLevel > _minLevel)
            {
                // The clamp works for either scale direction. When MinLevel exceeds the upper
                // limit the bounds swap, and equal bounds skip clamping.
                if (_value < _minLevel)
                {
                    _value = _minLevel;
                }
                else if (_value > _localMaxLevel)
                {
                    _value = _localMaxLevel;
                }
            }
            else if (_minLevel > _localMaxLevel)
            {
                if (_value > _minLevel)
                {
                    _value = _minLevel;
                }
                else if (_value < _localMaxLevel)
                {
                    _value = _localMaxLevel;
                }
            }

            double localValue = _value - _minLevel;
            // Degrees from vertical. With 0..100 the increment is 0.9, so 0 gives -45, 50 gives 0
            // and 110 gives 54.
            float angle = (float)(_increment * localValue - 90 + _StartAngle);
            float angleRadians = (float)((angle * System.Math.PI) / 180);

            for (int pos = 0; pos < _pointArrObject.Length; pos++)
            {
                double xVal = _pointArrObject[pos].X;
                double yVal = _pointArrObject[pos].Y;
                double Sine, Cosine;

                Sine = System.Math.Sin(angleRadians);
                Cosine = System.Math.Cos(angleRadians);

                // Each needle point is rotated about the origin, then moved to the pivot.
                _pointArr[pos].X = (int)((xVal * Cosine) - (yVal * Sine) + _centerPoint.X);
                _pointArr[pos].Y = (int)((xVal * Sine) + (yVal * Cosine) + _centerPoint.Y);
            }

            Invalidate();
        }

        /// <summary>
        /// Calculates the basic posistions
        /// </summary>
        private void UpdateBasicValues()
        {
            // Until layout gives the control a size there is nothing to place. OnResize calls this
            // again later.
            if (Size.Width == 0 || Size.Height == 0)
            {
                return;
            }

            // The pivot sits at mid-width and 84.5% of the height, and the needle is 62% of the
            // pivot height. For 200 x 100: pivot (100, 84), tip 52 px above it, and an 8 px wide
            // base 14 px above the pivot.
            _centerPoint = new Point((int) (Size.Width * 0.50), (int)(Size.Height * 0.845));
            _hyp = _centerPoint.Y * 0.62;
            _pointArrObject[0] = new Point(-1, (int) -_hyp);
            _pointArrObject[1] = new Point(1, (int) -_hyp);
            _pointArrObject[2] = new Point(4, -14);
            _pointArrObject[3] = new Point(-4, -14);
            
            double levelRange = _maxLevel - _minLevel;
            // Degrees per unit across the 90-degree sweep. An empty range gives 0, so the needle
            // rests at the min angle instead of dividing by zero.
            _increment = (levelRange != 0) ? (90 / (_maxLevel - _minLevel)) : (0);
            _xCoordMinLevelTxt = (int)(_centerPoint.X * 0.187);
            _yCoordMinLevelTxt = (int)(_centerPoint.Y * 0.663);

            // Re-runs the rotation so the needle uses the new pivot and increment.
            UpdateValue();
        }
    }
}
