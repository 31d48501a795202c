/*
 * Provides a hold-to-run gas purge button for the arc welding pendant. Pressing the toggle button
 * writes 1.0 to the gas digital output, and releasing it writes 0.0, so the output is set only
 * while the button is held. The signal name comes from ArcSystemData once, in the constructor.
 * Every write goes through the ArcDclWrapper handed in by the caller. A failed write is reported
 * in a warning box and then passed to the shared exception handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;

using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Controls;
using TpsLabel = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// Interface for gaspurge in Arc FlexPendant application
	/// </summary>
	public class ArcManualFunctionsGasPurge : TpsControl
	{
        /// <summary>
        /// Supplied by the constructor and not disposed here; Dispose releases only _arcSystemData.
        /// </summary>
        private ArcDclWrapper _arcDclWrapper;
        private ArcSystemData _arcSystemData;  // Local instance of ArcSystemData

        private TpsCtrlGroupBox _groupBox;
		private ArcToggleButton _picBoxGas;
		private TpsLabel lblGasInstr;

		/// <summary>
		/// Field initializers run before the constructor body, so the resource manager is ready
		/// when InitializeComponent reads its texts and images.
		/// </summary>
		private readonly TpsResourceManager	_tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));

        private String _signalDoGas = String.Empty;

		public ArcManualFunctionsGasPurge(ArcDclWrapper arcDclWrapper)
		{
            // Member variable _arcDclWrapper
            _arcDclWrapper = arcDclWrapper;

			// Initialize the user interface
			InitializeComponent();

            // Get an instance of ArcSystemData
            _arcSystemData = new ArcSystemData();

            // Read once and kept; nothing else in this class reassigns it, so every write targets
            // this signal.
            _signalDoGas = _arcSystemData.SignalDOGas;	            
		}

		/// <summary>
		/// DCL-component standard dispose function
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try 
			{
				if (!IsDisposed)
				{
					if (disposing)
					{
						if (_arcSystemData != null)
						{
							_arcSystemData.Dispose();
							// Cleared so that a repeated Dispose call skips it.
							_arcSystemData = null;
						}
					}
				}
				base.Dispose(disposing);
			}
			catch (Exception exc)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", exc);
            }
		}

		private void InitializeComponent()
		{
			// 
			// groupBox
			// 
			this._groupBox	= new TpsCtrlGroupBox();
			this._groupBox.Size = new System.Drawing.Size(310, 155);
			this._groupBox.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_GAS");

			//
			// label
			//
			this.lblGasInstr	= new TpsLabel();

			// 
			// PictureButton
			// 
			this._picBoxGas				= new ArcToggleButton();
			this._groupBox.Controls.Add(lblGasInstr);
			this._groupBox.Controls.Add(this._picBoxGas);

			this._picBoxGas.Location	= new System.Drawing.Point(119, 56);

			this._picBoxGas.MouseDown += new MouseEventHandler(_picBoxGas_MouseDown);
			this._picBoxGas.MouseUp += new MouseEventHandler(_picBoxGas_MouseUp);

			this._picBoxGas.UpImage		= _tpsRm.GetImage("arcManualGas72up.gif");
			this._picBoxGas.DownImage	= _tpsRm.GetImage("arcManualGas72down.gif");

			lblGasInstr.Font			= TpsFont.Font10b;
			lblGasInstr.WordWrap        = true;
			lblGasInstr.Location		= new Point(20, 20);
			lblGasInstr.Size			= new Size(280, 40);
			lblGasInstr.Text			= _tpsRm.GetString("OPT560_AWMAN_TXT_PURGEGAS");

			this.Size = new System.Drawing.Size(310, 150);
			this.Controls.Add(_groupBox);
		}

		/// <summary>
		/// Event-handler to start the gas-purge
		/// </summary>
		private void PurgeGasOn(object sender, EventArgs e)
		{
			try
			{
                _arcDclWrapper.WriteSignal(_signalDoGas, 1.0);
			}
            catch (UasRejectException exc)
            {
				// An access refusal gets the access-denied text, while any other controller error
				// below names the signal so the operator knows which output failed.
				GTPUMessageBox.Show(Parent.Parent, null	, _tpsRm.GetString("VIEWUAS_TXT_ACCDENIEDMSG"), 
					_tpsRm.GetString("OPT560_COMMON_TXT_WARNING")	, MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
				// After the operator has seen the warning, the exception is still passed to the
				// shared handler.
				ExceptionHandler.HandleException(this, "PurgeGasOn", exc);
			}
			catch (GeneralException exc)
			{
				GTPUMessageBox.Show(Parent.Parent, null	, string.Format(_tpsRm.GetString("OPT560_AWMAN_TXT_GASERROR"), _signalDoGas)
					, _tpsRm.GetString("OPT560_COMMON_TXT_WARNING")	, MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
				ExceptionHandler.HandleException(this, "PurgeGasOn", exc);
			}
		}

		/// <summary>
		/// Event-handler to stop the gas-purge
		/// </summary>
		private void PurgeGasOff(object sender, EventArgs e)
		{
			try
			{
				_arcDclWrapper.WriteSignal(_signalDoGas, 0.0);
			}
			catch (GeneralException exc)
			{
				// The gas may still flow, so the operator is told which signal could not be reset.
				GTPUMessageBox.Show(Parent.Parent, null	, string.Format(_tpsRm.GetString("OPT560_AWMAN_TXT_GASERROR"), _signalDoGas)
					, _tpsRm.GetString("OPT560_COMMON_TXT_WARNING")	, MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
				ExceptionHandler.HandleException(this, "PurgeGasOff", exc);
			}
		}


		/// <summary>
		/// Event-handler for data button down
		/// </summary>
		private void _picBoxGas_MouseDown(object sender, MouseEventArgs e)
		{
			PurgeGasOn(sender, e);
		}

		/// <summary>
		/// Event-handler for data button up
		/// </summary>
		private void _picBoxGas_MouseUp(object sender, MouseEventArgs e)
		{
			// Without this call the output would stay at 1.0 after the button is released.
			PurgeGasOff(sender, e);
        }

        internal void WeldingRobotChanged()
        {
        }
	}
}
