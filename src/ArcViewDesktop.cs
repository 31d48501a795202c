using System;
using System.Drawing;
using System.Text;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Resources;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// The ArcWeld awdsk Desktop Panel
	/// </summary>
	[TacStartPanelInfo(
		"OPT560_COMMON_TXT_AW",                         // This is the <resource-string-key-ID> of the text on your start panel item
		"TpsViewArc.dll",                           // must be supplied since base class will not find it in this 'tps' assembly
		"DRAVEVIO.Robotics.Processes.Arc.ArcViewDesktop",       // supply Type.FullName, [namespace + classname] of this class
		ItemTag = TacStartPanelItemTag.ARC,                // An String Token defined in TacStartPanelItemTag Class or user defined
		ResourceBaseName = "DRAVEVIO.Robotics.Processes.Arc.Resources.strings", // must supply unique resource base name
		ResourceAssembly = "FlexPendantArcTexts.dll",      // must supply unique resource assembly name
		ImagePath = "arc32.png"                            // wizard icon
		)]

    [TacAttribute(TacContainerType.WIZARD, "OPT560_COMMON_TXT_AW", "arc16.png")]
    public class ArcViewDesktop : GTPUMasterDialog, ITacSetup, ITacActivation
    {
        /// <summary>
        /// Main awdsk Application panel
        /// </summary>
        private ArcViewMainApp _mainView = null;
        private bool _initHasStarted = false;
        private TpsResourceManager _tpsRm;
        private ArcProgressWindow _progressWin;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArcViewDesktop"/> class.
        /// </summary>
        public ArcViewDesktop()
        {
            // Any controls present at construction are hidden, so only the progress window and
            // later views are visible.
            foreach (Control ctrl in this.Controls)
            {
                ctrl.Hide();
            }

            System.Windows.Forms.Cursor.Current = Cursors.Default;
            _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));
            CreateprogressBarWindow();
        }

        private void CreateprogressBarWindow()
        {
            _progressWin = new ArcProgressWindow();
            _progressWin.Minimum = 0;
            _progressWin.Maximum = 100;
            _progressWin.Value = 0;
            _progressWin.Location = new Point(0, 0);
            // This covers the panel area from the top-left corner.
            _progressWin.Size = new Size(640, 390);
        }

        /// <summary>
        /// Initialize the application.
        /// </summary>
        private void InitializeApplication()
        {
            bool initOk = false;
            try
            {
                // This flag is set here as well as in OnPaint, so a paint raised during startup
                // cannot start a second initialization.
                _initHasStarted = true;

                _progressWin.Value = 5;
                // The main view gets the progress window so it can advance the bar, which starts
                // at 5, during Init.
                _mainView = new ArcViewMainApp(_progressWin);
                initOk = _mainView.Init();

                if (initOk)
                {
                    _mainView.ShowMe(this);
                }
                else
                {
                    // StartUpFailure runs when the user acknowledges this box. It replaces the
                    // message with a permanent red close-view notice.
                    GTPUMessageBox.Show(this,
                        new MessageBoxEventHandler(StartUpFailure),
                        _tpsRm.GetString("OPT560_AWDSK_TXT_BGTASKSNOK"),
                        _tpsRm.GetString("OPT560_COMMON_TXT_ERROR"),
                        MessageBoxIcon.Hand,
                        MessageBoxButtons.OK);
                }
            }
            catch (UasRejectException ex)
            {
                GTPUMessageBox.Show(this,
                    new MessageBoxEventHandler(StartUpFailure),
                    _tpsRm.GetString("VIEWUAS_TXT_ACCDENIEDMSG"),
                    _tpsRm.GetString("OPT560_COMMON_TXT_ERROR"),
                    MessageBoxIcon.Hand,
                    MessageBoxButtons.OK);
                // The user is told first, then the exception goes to the shared handler. All three
                // catch blocks use this same order.
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "InitializeApplication", ex);
            }
            catch (GeneralException ex)
            {
                GTPUMessageBox.Show(this,
                    new MessageBoxEventHandler(StartUpFailure),
                    _tpsRm.GetString("OPT560_AWDSK_TXT_STARTUPNOK") + "\n" + ex.Message,
                    _tpsRm.GetString("OPT560_COMMON_TXT_ERROR"),
                    MessageBoxIcon.Hand,
                    MessageBoxButtons.OK);
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "InitializeApplication", ex);
            }
            catch (Exception ex)
            {
                GTPUMessageBox.Show(this,
                    new MessageBoxEventHandler(StartUpFailure),
                    _tpsRm.GetString("OPT560_AWDSK_TXT_STARTUPNOK") + "\n" + ex.Message,
                    _tpsRm.GetString("OPT560_COMMON_TXT_ERROR"),
                    MessageBoxIcon.Hand,
                    MessageBoxButtons.OK);
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "InitializeApplication", ex);
            }
            finally
            {
                // This runs on success, on failure and on every caught exception, so the progress
                // window never outlives startup. The error dialogs stay up after it is gone.
                DisposeLoadingObjects();
            }
            Refresh();
        }

        private void DisposeLoadingObjects()
        {
            if (_progressWin != null)
            {
                this._progressWin.Dispose();
                _progressWin = null;
            }
        }

        private void StartUpFailure(Object sender, MessageBoxEventArgs e)
        {
            ArcInfoSplash splash = new ArcInfoSplash();
            // "\n" is passed as format argument {0}, so the resource text can mark where its line
            // break goes.
            splash.Text = string.Format(_tpsRm.GetString("OPT560_AWDSK_TXT_CLOSEVIEW"), "\n");
            splash.TextAlign = ContentAlignment.TopLeft;
            splash.Font = TpsFont.Font14b;
            splash.BackColor = Color.Red;
            splash.TextColor = Color.White;
            splash.ShowMe(this);
        }

        /// <summary>
        /// Dispose the panel.
        /// </summary>
        /// <param name="disposing">True if we are to dispose</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // This skips the release of owned objects if the panel is already disposed, so a
                // second Dispose call does not touch them again.
                if (!base.IsDisposed)
                {
                    if (disposing)
                    {
                        if (_mainView != null)
                        {
                            _mainView.Dispose();
                            _mainView = null;
                        }

                        DisposeLoadingObjects();
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                // Exceptions during disposal are traced and not rethrown, so closing the view
                // cannot fail.
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// Prior to first paint. Some of the sub window classes needs graphic context to
        /// calculate their window coordinates in awdsk.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The progress window is shown on every paint until it is disposed. It is disposed in
            // the finally block after startup, so it only appears while loading.
            if (_progressWin != null)
            {
                this.Controls.Add(_progressWin);
                _progressWin.Show();
                _progressWin.BringToFront();
                _progressWin.Refresh();
            }
            
            // Startup work runs from the first paint rather than the constructor, because some sub
            // windows need a graphics context to compute their coordinates. The flag makes it run
            // once, since the Refresh at the end of InitializeApplication paints again.
            if (!_initHasStarted)
            {
                _initHasStarted = true;
                InitializeApplication();
            }
        }
        #region ITacSetup Members

        /// <summary>
        /// This method is called by TAF when the the instance of the addin (site) is
        /// uninstalled.
        /// </summary>
        public void Uninstall()
        {
        }

        /// <summary>
        /// This method is called by TAF when the the instance of the addin (site) is
        /// installed.
        /// </summary>
        /// <param name="tafSite">Interface to TAF Internals. Access to forms, menus etc.</param>
        /// <param name="initData">Ourdata passed throug the XML document.</param>
        /// <returns>True if successfull install</returns>
        public bool Install(Object tafSite, Object initData)
        {
            return true;
        }
        #endregion

        #region ITacActivation Members

        /// <summary>
        /// TAF calls this method when this panel is no longer the active panel.
        /// </summary>
        public void Deactivate()
        {
        }

        /// <summary>
        /// TAF calls this method when this panel becomes the active panel.
        /// </summary>
        public void Activate()
        {
            // _mainView stays null until InitializeApplication constructs it. Activation before
            // that does nothing.
            ITacActivation activation = _mainView;
            if (activation != null)
            {
                activation.Activate();
            }
        }

        #endregion

    }

    class ArcInfoSplash : TpsControl
    {
        public ContentAlignment TextAlign;
        public int Margin;
        public Color TextColor;
        public ArcInfoSplash()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults are hidden, a yellow background, black text and a top-centre alignment. Callers
        /// override these before calling ShowMe.
        /// </summary>
        private void InitializeComponent()
        {
            this.Visible = false;
            this.Bounds = new Rectangle(10, 90, 620, 200);
            this.Font = TpsFont.Font14;
            this.ForeColor = Color.Black;
            this.BackColor = Color.Yellow;
            TextColor = Color.Black;
            TextAlign = ContentAlignment.TopCenter;
            this.Margin = 20;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            using (Pen pen = new Pen(this.ForeColor))
            {
                using (Brush textBrush = new SolidBrush(TextColor))
                {
                    // These two nested rectangles draw a 2-pixel border inside the control's edge.
                    g.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
                    g.DrawRectangle(pen, 1, 1, this.Width - 3, this.Height - 3);

                    SizeF textSize = g.MeasureString(this.Text, this.Font);
                    float X, Y;
                    // This estimates the number of wrapped lines from the single-line width. For
                    // example, a width of 1300 on a 620-wide control gives 1300/620 = 2, plus 1,
                    // so 3 lines.
                    int multipleLines = ((int)(textSize.Width / this.Width)) + 1;
                    // This centres the text block vertically. For example, with a height of 200, a
                    // line height of 22 and 3 lines, Y = (200 - 66) / 2 = 67.
                    Y = (this.Height - (textSize.Height * multipleLines)) / 2;
                    if (TextAlign == ContentAlignment.TopCenter)
                    {
                        X = ((this.Width - textSize.Width) / 2);

                    }
                    else if (TextAlign == ContentAlignment.TopRight)
                    {
                        X = this.Width - textSize.Width - Margin;
                    }
                    else
                    {
                        X = Margin;
                    }



                    // The drawing rectangle is narrowed by Margin on both sides, and its height
                    // fits the estimated line count.
                    g.DrawString(this.Text, this.Font, textBrush, new RectangleF(X, Y, this.Width - Margin * 2, textSize.Height * multipleLines));
                }
            }
        }

        public void CenterForm()
        {
            // This centres the splash in a 640x365 area. For example, the default 620x200 bounds
            // give Top 82 and Left 10.
            this.Top = (365 - this.Height) / 2;
            this.Left = (640 - this.Width) / 2;
        }

        public void ShowMe(Control newParent)
        {
            // The splash is attached to the given parent and brought to the top. Invalidate forces
            // a repaint with the text and colours set before this call.
            this.Parent = newParent;
            this.Show();
            this.BringToFront();
            this.Invalidate();
        }

        public void CloseMe()
        {
            // This only detaches the splash from its parent. It does not dispose it.
            this.Parent = null;
        }
    }
}
