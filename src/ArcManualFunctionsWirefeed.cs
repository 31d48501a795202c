/*
 * Builds a wire-feed panel with three press-and-hold buttons for forward, backward and stick-out.
 * Each button drives one digital output signal through the ArcDclWrapper it is given. Pressing a
 * button writes 1 to its signal and releasing it writes 0. A failed write sets a per-button error
 * flag, and that button's Click handler turns the flag into a warning box naming the signal.
 * Signal names and the backward button's enabled state come from an ArcSystemData instance the
 * constructor creates, and WeldingRobotChanged re-evaluates the backward button for the newly
 * active welding robot.
 */
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Summary description for ArcManualFunctionsWirefeed.
    /// </summary>
    public class ArcManualFunctionsWirefeed : TpsControl
    {

		#region Data members

		/// <summary>
		/// Passed in by the constructor and not disposed here; ArcViewManualFunctions creates it,
		/// hands it to this panel and the gas-purge panel, and disposes it itself.
		/// </summary>
		ArcDclWrapper _arcDclWrapper = null;
		ArcSystemData _arcSystemData = null;

        /// <summary>
        /// Per-button error flags: a press clears its flag, any failed on or off write sets it, and
        /// the matching Click handler reads it.
        /// </summary>
        bool _errorOnFeedFwd = false;
        bool _errorOnFeedBwd = false;
        bool _errorOnFeedStickOut = false;

        DRAVEVIO.Robotics.Tps.Controls.TpsCtrlGroupBox _groupBox;
        DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblWirefeedInstr;
        DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblWirefeedStickoutInstr;

        DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel  lblWirefeedFwd;
        DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblWirefeedBwd;
        DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel lblWirefeedStickout;

        ArcToggleButton _picBoxFeedFwd;
        ArcToggleButton _picBoxFeedBwd;
        ArcToggleButton _picBoxFeedStickout;

        /// <summary>
        /// Signal names are read once from ArcSystemData in the constructor; a later welding-robot
        /// change does not refresh them.
        /// </summary>
        string _signalDoWirefeedForward;
        string _signalDoWirefeedBackward;
        string _signalDoWirefeedStickout;

        /// <summary>
        /// Field initializers run before the constructor body, so this manager is ready when
        /// InitializeComponent loads texts and images.
        /// </summary>
        Tps.Resources.TpsResourceManager _tpsRm = new
            Tps.Resources.TpsResourceManager(
            "DRAVEVIO.Robotics.Processes.Arc.Resources.strings", Taf.Base.TafAssembly.Load("FlexPendantArcTexts.dll"));

		#endregion



		public ArcManualFunctionsWirefeed(ArcDclWrapper arcDclWrapper) : base()
		{
			_arcDclWrapper = arcDclWrapper;
			// InitializeComponent must run before CheckBwdFeed because it creates the backward
			// button; _arcSystemData is built between the two because CheckBwdFeed also reads it.
			InitializeComponent();

			_arcSystemData = new ArcSystemData();
            _signalDoWirefeedForward = _arcSystemData.SignalDOWirefeedForward;
            _signalDoWirefeedBackward = _arcSystemData.SignalDOWirefeedBackward;
            _signalDoWirefeedStickout = _arcSystemData.SignalDOWirefeedStickOut;

            CheckBwdFeed();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            try
            {
                // The IsDisposed check keeps a repeated Dispose from disposing the children twice;
                // base.Dispose runs on each call, and any exception is traced instead of thrown.
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (_groupBox != null)
                        {
                            _groupBox.Dispose();
                            _groupBox = null;
                        }

                        if (lblWirefeedInstr != null)
                        {
                            lblWirefeedInstr.Dispose();
                            lblWirefeedInstr = null;
                        }

                        if (_arcSystemData != null)
                            _arcSystemData.Dispose();
                            _arcSystemData = null;
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
		}

		/// <summary>
		/// Only the backward button gets a DisabledImage, since CheckBwdFeed is the only code here
		/// that disables a button. Labels at x 40 and buttons at x 144 share the rows at y 56, 130
		/// and 230, with the stick-out instruction at y 210 just above its row.
		/// </summary>
		private void InitializeComponent()
		{
			// Group box Manual Functions  - WIREFEED
			this._groupBox = new DRAVEVIO.Robotics.Tps.Controls.TpsCtrlGroupBox();
            this.lblWirefeedInstr = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblWirefeedStickoutInstr = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.lblWirefeedFwd = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
			this.lblWirefeedBwd = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
            this.lblWirefeedStickout = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();

			this._picBoxFeedFwd = new ArcToggleButton();
			this._picBoxFeedBwd = new ArcToggleButton();
            this._picBoxFeedStickout = new ArcToggleButton();

			_groupBox.Size = new Size(310,315);
			_groupBox.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_WIREFEED");
			_groupBox.Controls.Add(lblWirefeedInstr);
            _groupBox.Controls.Add(lblWirefeedStickoutInstr);
			_groupBox.Controls.Add(lblWirefeedFwd);
			_groupBox.Controls.Add(lblWirefeedBwd);
            _groupBox.Controls.Add(lblWirefeedStickout);

			_groupBox.Controls.Add(_picBoxFeedFwd);
			_groupBox.Controls.Add(_picBoxFeedBwd);
            _groupBox.Controls.Add(_picBoxFeedStickout);

			//
			// _picBoxFeedFwd
			// 
			this._picBoxFeedFwd.Location = new System.Drawing.Point(144, 56);

            this._picBoxFeedFwd.Click += new System.EventHandler(this._picBoxFeedFwd_Click);
			this._picBoxFeedFwd.MouseDown += new System.Windows.Forms.MouseEventHandler(this._picBoxFeedFwd_MouseDown);
			this._picBoxFeedFwd.MouseUp += new System.Windows.Forms.MouseEventHandler(this._picBoxFeedFwd_MouseUp);

            this._picBoxFeedFwd.UpImage = _tpsRm.GetImage("arcManualWireForward72up.gif");
            this._picBoxFeedFwd.DownImage = _tpsRm.GetImage("arcManualWireForward72down.gif");

			// 
			// _picBoxFeedBwd
			// 
			this._picBoxFeedBwd.Location = new System.Drawing.Point(144, 130);

            this._picBoxFeedBwd.Click += new System.EventHandler(this._picBoxFeedBwd_Click);
			this._picBoxFeedBwd.MouseDown += new System.Windows.Forms.MouseEventHandler(this._picBoxFeedBwd_MouseDown);
			this._picBoxFeedBwd.MouseUp += new System.Windows.Forms.MouseEventHandler(this._picBoxFeedBwd_MouseUp);

            this._picBoxFeedBwd.UpImage = _tpsRm.GetImage("arcManualWireReverse72up.gif");
            this._picBoxFeedBwd.DownImage = _tpsRm.GetImage("arcManualWireReverse72down.gif");
            this._picBoxFeedBwd.DisabledImage = _tpsRm.GetImage("arcManualWireReverse72grey.gif");  

			// 
			// _picBoxFeedStickout
			// 
			this._picBoxFeedStickout.Location = new System.Drawing.Point(144, 230);

            this._picBoxFeedStickout.Click += new System.EventHandler(this._picBoxFeedStickout_Click);
            this._picBoxFeedStickout.MouseDown += new System.Windows.Forms.MouseEventHandler(this._picBoxFeedStickout_MouseDown);
            this._picBoxFeedStickout.MouseUp += new System.Windows.Forms.MouseEventHandler(this._picBoxFeedStickout_MouseUp);

            this._picBoxFeedStickout.UpImage = _tpsRm.GetImage("arcManualWireStickout72up.gif");
            this._picBoxFeedStickout.DownImage = _tpsRm.GetImage("arcManualWireStickout72down.gif");

			// 
			// lblWirefeedInstr
			// 
			this.lblWirefeedInstr.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
			this.lblWirefeedInstr.Location = new System.Drawing.Point(20, 20);
			this.lblWirefeedInstr.Size = new System.Drawing.Size(280,40);
			this.lblWirefeedInstr.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_FEEDINSTR_FWDBWD");
			this.lblWirefeedInstr.WordWrap = true;

			//
			// lblWirefeedStickoutInstr
			// 
            this.lblWirefeedStickoutInstr.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            this.lblWirefeedStickoutInstr.Location = new System.Drawing.Point(20, 210);
            this.lblWirefeedStickoutInstr.Size = new System.Drawing.Size(280, 15);
            this.lblWirefeedStickoutInstr.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_FEEDINSTR_STICKOUT");
            this.lblWirefeedStickoutInstr.WordWrap = true;

			// 
			// lblWirefeedFwd
			// 
			this.lblWirefeedFwd.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.lblWirefeedFwd.Location = new System.Drawing.Point(40, 56);
			this.lblWirefeedFwd.Size = new System.Drawing.Size(100,72);
			this.lblWirefeedFwd.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_FWD"); 

			// 
			// lblWirefeedBwd
			// 
			this.lblWirefeedBwd.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.lblWirefeedBwd.Location = new System.Drawing.Point(40, 130);
			this.lblWirefeedBwd.Size = new System.Drawing.Size(100,72);
			this.lblWirefeedBwd.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_BWD"); 

			// 
			// lblWirefeedStickout
			// 
			this.lblWirefeedStickout.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			this.lblWirefeedStickout.Location = new System.Drawing.Point(40, 230);
			this.lblWirefeedStickout.Size = new System.Drawing.Size(100,72);
			this.lblWirefeedStickout.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_STICKOUT");

			this.Controls.Add(this._groupBox);

            this.BackColor = System.Drawing.Color.White;

			this.Size = new Size(310, 317);
		}

        /// <summary>
        /// Enables the backward button only when ArcSystemData reports backward feed allowed for
        /// the currently active welding robot.
        /// </summary>
        private void CheckBwdFeed()
        {
            _picBoxFeedBwd.Enabled = _arcSystemData.WirefeedBwdEnabled(_arcSystemData.GetActiveWeldingRobot());
        }
		#region Event handlers

		private void FeedWireForwardOn(object sender, System.EventArgs e)
		{
            try
			{
                // Clearing before the write means a warning from an earlier failed press is not
                // shown again after a successful one.
                _errorOnFeedFwd = false;
                _arcDclWrapper.WriteSignal(_signalDoWirefeedForward, 1);
			} 
            // Has probably been thrown by WriteSignal - already handled elsewhere!
            catch (GeneralException)
			{
                _errorOnFeedFwd = true;
            }
		}

		/// <summary>
		/// A failed off write sets the same flag as a failed press, so the Click handler that follows
		/// gives one warning for either.
		/// </summary>
		private void FeedWireForwardOff(object sender, System.EventArgs e)
		{
			try
			{
				_arcDclWrapper.WriteSignal(_signalDoWirefeedForward, 0);

			} catch(GeneralException) 
			{
				_errorOnFeedFwd = true;
			}
		}

		private void FeedWireBackwardOn(object sender, System.EventArgs e)
		{
			try
			{
                _errorOnFeedBwd = false;
                _arcDclWrapper.WriteSignal(_signalDoWirefeedBackward, 1);
			} 
			// Has probably been thrown by WriteSignal - already handled elsewhere!
			catch (GeneralException)
			{
                _errorOnFeedBwd = true;
            }
 		}

		/// <summary>
		/// A failed release leaves the flag set until the next press clears it.
		/// </summary>
		private void FeedWireBackwardOff(object sender, System.EventArgs e)
		{
			try
			{
				_arcDclWrapper.WriteSignal(_signalDoWirefeedBackward, 0);

			} catch(GeneralException) 
			{
				_errorOnFeedBwd = true;
			}
		}

        private void FeedWireStickoutOn(object sender, System.EventArgs e)
        {
            try
            {
                _errorOnFeedStickOut = false;
                _arcDclWrapper.WriteSignal(_signalDoWirefeedStickout, 1);
            }
            catch (GeneralException)
            {
                _errorOnFeedStickOut = true;
            }
        }

        private void FeedWireStickoutOff(object sender, System.EventArgs e)
        {
            try
            {
                _arcDclWrapper.WriteSignal(_signalDoWirefeedStickout, 0);

            }
            catch (GeneralException)
            {
                _errorOnFeedStickOut = true;
            }
        }

        /// <summary>
        /// The mouse handlers only forward to the on and off methods; sender and event arguments
        /// pass through unused.
        /// </summary>
        private void _picBoxFeedFwd_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            FeedWireForwardOn(sender, e);
        }

        private void _picBoxFeedFwd_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            FeedWireForwardOff(sender, e);
        }

        private void _picBoxFeedBwd_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            FeedWireBackwardOn(sender, e);
        }

        private void _picBoxFeedBwd_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            FeedWireBackwardOff(sender, e);
        }

        private void _picBoxFeedStickout_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            FeedWireStickoutOn(sender, e);
        }

        private void _picBoxFeedStickout_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            FeedWireStickoutOff(sender, e);
        }

        private void _picBoxFeedFwd_Click(object sender, System.EventArgs e)
        {
            if (_errorOnFeedFwd == true)
            {
                // The box is owned by the control's grandparent, so this panel must sit at least
                // two levels deep when clicked; the signal name is the format argument of the
                // error text.
                GTPUMessageBox.Show(Parent.Parent, null, string.Format(_tpsRm.GetString("OPT560_AWMAN_TXT_FEEDERROR"), _signalDoWirefeedForward), _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
            }
        }

        private void _picBoxFeedBwd_Click(object sender, System.EventArgs e)
        {
            if (_errorOnFeedBwd == true)
            {
                GTPUMessageBox.Show(Parent.Parent, null, string.Format(_tpsRm.GetString("OPT560_AWMAN_TXT_FEEDERROR"), _signalDoWirefeedBackward), _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
            }
        }

        private void _picBoxFeedStickout_Click(object sender, System.EventArgs e)
        {
            if (_errorOnFeedStickOut == true)
            {
                GTPUMessageBox.Show(Parent.Parent, null, string.Format(_tpsRm.GetString("OPT560_AWMAN_TXT_FEEDERROR"), _signalDoWirefeedStickout), _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
            }
        }

		#endregion Event handlers

        /// <summary>
        /// Called by the owning view after the active welding robot changes; only the backward
        /// button's enabled state is refreshed.
        /// </summary>
        internal void WeldingRobotChanged()
        {
            CheckBwdFeed();
        }
	}
}
