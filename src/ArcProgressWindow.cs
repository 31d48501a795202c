namespace DRAVEVIO.Robotics.Processes.Arc
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DRAVEVIO.Robotics.Taf.Base;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;
	using System.Drawing.Text;
    using DRAVEVIO.Robotics.Dcl;

	/// <summary>Defines a TPS progress bar</summary>
	public class ArcProgressWindow : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl
	{
        private TpsResourceManager _tpsRm;
		private System.Windows.Forms.ProgressBar _progressBar;

		#region Manager variables

		private Bitmap _loadingImage;
		#endregion

		#region Properties

		/// <summary>Gets or sets maximum value for the progress bar</summary>
		public int Maximum
		{
			get { return _progressBar.Maximum; }

			set { _progressBar.Maximum = value; }
		}

		/// <summary>Gets or sets minimum value for the progress bar</summary>
		public int Minimum
		{
			get { return _progressBar.Minimum; }

			set { _progressBar.Minimum = value; }
		}

		/// <summary>Gets or sets current value for the progress bar</summary>
		public int Value
		{
			get { return _progressBar.Value; }

			// The progress bar rejects values outside Minimum to Maximum, so set the range before
			// the value.
			set { _progressBar.Value = value; }
		}

		#endregion

		/// <summary> Contructor for the ProgressBar component </summary> 
		public ArcProgressWindow() : base()
		{
            // The resource manager must exist before InitializeComponent, which loads the splash
            // image and the loading text from it.
            _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));
			InitializeComponent();
		}

		#region MANAGER GENERATED SECTION - DO NOT MODIFY THIS SECTION

		/// <summary> Initialize controls and set properties </summary>
		private void InitializeComponent()
		{
			// Set loading image
			_loadingImage = new Bitmap(this._tpsRm.GetImage("ArcIntroPicture.jpg"));
			using (Graphics gfx = Graphics.FromImage(_loadingImage))
			{
				SolidBrush textBrush = new SolidBrush(Color.Black);
				Font loadingFont = TpsFont.Font20b;

				String strLoadTag = this._tpsRm.GetString("OPT560_AWDSK_TXT_LOADING") + "...";
				int screenWidth = 640;
				SizeF size = gfx.MeasureString(strLoadTag, loadingFont);

				// Draw "Loading..."
				gfx.DrawString(strLoadTag, loadingFont, textBrush, (screenWidth - size.Width) / 2, 210);
                if (textBrush != null)
                    textBrush.Dispose();
			}

			// Initialize progress bar
			_progressBar = new System.Windows.Forms.ProgressBar();
			_progressBar.Bounds = new Rectangle( 100,250,440,20 );

			// Add controls to this class
			this.Controls.Add(this._progressBar);
		}

		/// <summary> Clean up any resources being used </summary>
		protected override void Dispose(bool disposing)
		{
            // Exceptions during disposal are traced and swallowed so shutdown continues.
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        // Free memory
                        if (_loadingImage != null)
                        {
                            // The bitmap is a copy made for this control and is owned here, so it
                            // is disposed with the control.
                            _loadingImage.Dispose();
                            _loadingImage = null;
                        }

                        if (_progressBar != null)
                        {
                            _progressBar.Dispose();
                            _progressBar = null;
                        }
                    }
                }
                // Base disposal runs even when disposing is false, so the base class still
                // releases its own resources.
                base.Dispose(disposing);
            }
            catch (Exception exc)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", exc);
            }
        }

		#endregion

		/// <summary>Paint override method</summary>
		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint(e);
			// The image is drawn at the origin unscaled, so the control is expected to match its
			// size.
			e.Graphics.DrawImage(this._loadingImage, 0, 0);
		}

		/// <summary>Paint background override method</summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// the image covers the whole control, so only paint the background without it
			if (this._loadingImage == null)
				base.OnPaintBackground(e);
		}
	}
}
