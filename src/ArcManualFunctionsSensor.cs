/*
 * Shows and controls the arc welding seam sensor: a toggle button switches the sensor output on
 * and off, a combo box picks the joint the sensor reads, and a one-second timer shows the Y and Z
 * readings relative to their calibration offsets, plus the gap. The constructor only builds the
 * controls and applies the RAPID hide flag. Init must run before any click, tick or joint
 * selection, because it creates the DCL wrapper, the system data, the signal names and the timer
 * those handlers use. RefreshSensor then checks the sensor option, loads the offsets through
 * GetScaleFactors and syncs the button with the controller's signal.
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

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// Contains GUI for the arc welding sensor in Arc FlexPendant Application
	/// </summary>
	public class ArcManualFunctionsSensor : TpsControl
	{
        /// <summary>
        /// Both are created in Init and owned by this control, and Dispose releases them.
        /// </summary>
        private ArcSystemData _arcSystemData;
        private ArcDclWrapper _arcDclWrapper;

        private DRAVEVIO.Robotics.Tps.Controls.TpsCtrlGroupBox _groupBox;
        private System.Windows.Forms.Label lblGapVal;
        private System.Windows.Forms.Label lblZVal;
        private System.Windows.Forms.Label lblYVal;
        private System.Windows.Forms.Label lblGap;
        private System.Windows.Forms.Label lblZ;
        private System.Windows.Forms.Label lblY;
        private System.Windows.Forms.Label lblCoordinates;
        private System.Windows.Forms.Label lblSensor;
        private System.Windows.Forms.Label lblSensorOnOff;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox comboJointNr;
        private System.Windows.Forms.Label lblJoint;
        private ArcToggleButton _picBoxSensor;

        /// <summary>
        /// Created in RefreshSensor only when the sensor option is installed; otherwise it stays
        /// null.
        /// </summary>
        System.Windows.Forms.Timer _timer;

        static int[] _indexes = new int[1];

        // local variables to keep track of different variables
        double _y_offset;
        /// <summary>
        /// The Y offset above and this Z offset are subtracted from the raw readings; they are 0.0
        /// until GetScaleFactors reads a calibration pos, and its exception paths set them back to
        /// 0.0.
        /// </summary>
        double _z_offset;
        double _yVal;
        double _zVal;
        double _gapVal;
        /// <summary>
        /// Scratch value reused for each of the three displayed numbers in _timer_Tick.
        /// </summary>
        double _dVal;

        private readonly TpsResourceManager _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));

        /// <summary>
        /// Empty until Init copies the signal names from ArcSystemData.
        /// </summary>
        private String _signalSensor = "";
        private String _signalSensorValues = "";

        public ArcManualFunctionsSensor()
		{
			// Initialize user interface
			InitializeComponent();

            // Uses its own Controller connection and does not depend on Init, so the group can be
            // hidden even before Init runs.
            HideSensorInterface();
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
							_arcSystemData = null;
						}

						if (_arcDclWrapper != null)
						{
							// Unlike the gas purge panel, this control creates its own wrapper in
							// Init and so disposes it here.
							_arcDclWrapper.Dispose();
							_arcDclWrapper = null;
						}

                        if (_timer != null)
                        {
                            _timer.Dispose();
                            _timer = null;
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

		/// <summary>
		/// The combo's handler is attached only after SelectedIndex is set to 0, so building the
		/// controls never calls SetSensorJoint while _arcSystemData is still null.
		/// </summary>
		private void InitializeComponent()
		{
			this._groupBox = new DRAVEVIO.Robotics.Tps.Controls.TpsCtrlGroupBox();
            this.lblGapVal = new System.Windows.Forms.Label();
            this.lblZVal = new System.Windows.Forms.Label();
            this.lblYVal = new System.Windows.Forms.Label();
            this.lblGap = new System.Windows.Forms.Label();
            this.lblZ = new System.Windows.Forms.Label();
            this.lblY = new System.Windows.Forms.Label();
            this.lblCoordinates = new System.Windows.Forms.Label();
            this.lblSensor = new System.Windows.Forms.Label();
            this.lblSensorOnOff = new System.Windows.Forms.Label();
            this.comboJointNr = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            this.lblJoint = new System.Windows.Forms.Label();
            this._picBoxSensor = new ArcToggleButton();
			this._groupBox.Size = new System.Drawing.Size(310, 160);
			this._groupBox.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_SENSOR");
            this._groupBox.Controls.Add(this.lblCoordinates);
            this._groupBox.Controls.Add(this.lblGap);
            this._groupBox.Controls.Add(this.lblGapVal);
            this._groupBox.Controls.Add(this.lblJoint);
            this._groupBox.Controls.Add(this.lblY);
            this._groupBox.Controls.Add(this.lblYVal);
            this._groupBox.Controls.Add(this.lblZ);
            this._groupBox.Controls.Add(this.lblZVal);
            this._groupBox.Controls.Add(this.comboJointNr);
            this._groupBox.Controls.Add(this._picBoxSensor);
            this._groupBox.Controls.Add(this.lblSensor);
            this._groupBox.Controls.Add(this.lblSensorOnOff);

			this._picBoxSensor.Location = new System.Drawing.Point(40, 16);
			this._picBoxSensor.Click += new System.EventHandler(_picBoxSensor_Click);

			this._picBoxSensor.UpImage			= _tpsRm.GetImage("arcManualSensorOff72up.gif");
			this._picBoxSensor.DownImage		= _tpsRm.GetImage("arcManualSensorOff72down.gif");
			this._picBoxSensor.DisabledImage	= _tpsRm.GetImage("arcManualSensorOffGrey72up.gif");

			this._picBoxSensor.ToggledUpImage	= _tpsRm.GetImage("arcManualSensor72up.gif");
			this._picBoxSensor.ToggledDownImage	= _tpsRm.GetImage("arcManualSensor72down.gif");

            // 
            // lblJoint
            // 
            this.lblJoint.Font = TpsFont.Font11b;
            this.lblJoint.Location = new System.Drawing.Point(40, 88);
            this.lblJoint.Size = new System.Drawing.Size(80, 20);
            this.lblJoint.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_JOINT");
            // 
            // lblGap
            // 
            this.lblGap.Font = TpsFont.Font11b;
            this.lblGap.Location = new System.Drawing.Point(176, 120);
            this.lblGap.Size = new System.Drawing.Size(50, 23);
            this.lblGap.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_GAP");
            // 
            // lblZ
            // 
            this.lblZ.Font = TpsFont.Font11b;
            this.lblZ.Location = new System.Drawing.Point(176, 96);
            this.lblZ.Size = new System.Drawing.Size(40, 23);
            this.lblZ.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_Z");
            // 
            // lblY
            // 
            this.lblY.Font = TpsFont.Font11b;
            this.lblY.Location = new System.Drawing.Point(176, 72);
            this.lblY.Size = new System.Drawing.Size(40, 23);
            this.lblY.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_Y");
            // 
            // lblCoordinates
            // 
            this.lblCoordinates.Font = TpsFont.Font11b;
            this.lblCoordinates.Location = new System.Drawing.Point(176, 48);
            this.lblCoordinates.Size = new System.Drawing.Size(104, 24);
            this.lblCoordinates.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_COORD");
            // 
            // lblGapVal
            // 
            this.lblGapVal.Font = TpsFont.Font11b;
            this.lblGapVal.Location = new System.Drawing.Point(230, 120);
            this.lblGapVal.Size = new System.Drawing.Size(65, 23);
            this.lblGapVal.Text = "---";
            // 
            // lblZVal
            // 
            this.lblZVal.Font = TpsFont.Font11b;
            this.lblZVal.Location = new System.Drawing.Point(230, 96);
            this.lblZVal.Size = new System.Drawing.Size(65, 23);
            this.lblZVal.Text = "---";
            // 
            // lblYVal
            // 
            this.lblYVal.Font = TpsFont.Font11b;
            this.lblYVal.Location = new System.Drawing.Point(230, 72);
            this.lblYVal.Size = new System.Drawing.Size(65, 23);
            this.lblYVal.Text = "---";
            // 
            // lblSensor
            // 
            this.lblSensor.Font = TpsFont.Font11b;
            this.lblSensor.Location = new System.Drawing.Point(176, 18);
            this.lblSensor.Size = new System.Drawing.Size(64, 24);
            this.lblSensor.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_SENSOR");
            // 
            // lblSensorOnOff
            // 
            this.lblSensorOnOff.Font = TpsFont.Font11b;
            this.lblSensorOnOff.Location = new System.Drawing.Point(240, 18);
            this.lblSensorOnOff.Size = new System.Drawing.Size(56, 24);
            this.lblSensorOnOff.Text = _tpsRm.GetString("OPT560_COMMON_TXT_ON");
            // 
            // comboJointNr
            // 
            this.comboJointNr.Font = TpsFont.Font15;
            this.comboJointNr.Items.Add(_tpsRm.GetString("OPT560_COMMON_TXT_OFF"));
            this.comboJointNr.Items.Add("1");
            this.comboJointNr.Items.Add("2");
            this.comboJointNr.Items.Add("3");
            this.comboJointNr.Items.Add("4");
            this.comboJointNr.Items.Add("5");
            this.comboJointNr.Items.Add("6");
            this.comboJointNr.Location = new System.Drawing.Point(40, 108);
            this.comboJointNr.Size = new System.Drawing.Size(104, 28);
            this.comboJointNr.SelectedIndex = 0;
            this.comboJointNr.SelectedIndexChanged += new System.EventHandler(this.comboJointNr_SelectedIndexChanged);
			this.Size = new System.Drawing.Size(310, 150);
			this.Controls.Add(_groupBox);
		}

		/// <summary>
		/// Checks if signal is on
		/// </summary>
		private bool SensorOn()
		{
			try
			{
                Double val = 0.0;
                
                _arcDclWrapper.ReadSignal(_signalSensor, out val);

                // Only an exact 1.0 counts as on; any other value, or a GeneralException while
                // reading, is reported as off.
                if (val == 1.0)
                {
                    return true;
                }
                else
                {
                    return false;
                }                
			}
			catch (GeneralException)
			{}
			return false;
		}

		/// <summary>
		/// Writes do-signal and reads the sensor values
		/// </summary>
		private void _picBoxSensor_Click(object sender, System.EventArgs e)
		{
			// Checks if the Sensor is already on
			if(!this.SensorOn())
			{
				try
				{
                    // Whether to switch on or off is decided from the controller's signal, not
                    // from the button's toggled state, so one click brings a button that is out of
                    // step back in line with the output.
                    _arcDclWrapper.WriteSignal(_signalSensor, 1.0);
					// The timer, button and label change only after the write succeeds; a failed
					// write leaves them as they were and only shows the warning.
					_timer.Enabled = true;
					_picBoxSensor.Toggled = true;
					lblSensorOnOff.Text = _tpsRm.GetString("OPT560_COMMON_TXT_ON");
				}
				catch (GeneralException)
				{
                    GTPUMessageBox.Show(this.Parent.Parent, null	
                        , string.Format(_tpsRm.GetString("OPT560_AWMAN_TXT_SENSONERROR"), _signalSensor)
                        , _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
				}
			}
			else
			{
				try
				{
                    _arcDclWrapper.WriteSignal(_signalSensor, 0.0);
					_timer.Enabled = false;
					_picBoxSensor.Toggled = false;
					lblSensorOnOff.Text = _tpsRm.GetString("OPT560_COMMON_TXT_OFF");

					// The timer stops here, so without clearing the fields the last values would
					// stay on screen.
					lblYVal.Text = "---";
					lblZVal.Text = "---";
					lblGapVal.Text = "---";
				}
				catch (GeneralException)
				{
					GTPUMessageBox.Show(this.Parent.Parent, null	
                        , string.Format(_tpsRm.GetString("OPT560_AWMAN_TXT_SENSOFFERROR"), _signalSensor) 
						, _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
				}
			}
		}

        /// <summary>
        /// Hides the sensor interface if the corresponding RAPID variable is set
        /// </summary>
        private void HideSensorInterface()
        {
            using (Controller c = new Controller())
            {
                RapidData manualSensorFunc = null;

                // A flag that is not declared or cannot be converted leaves the group visible.
                // Convert.ToBoolean accepts "TRUE" or "FALSE" in any letter case.
                try
                {
                    manualSensorFunc = c.Rapid.GetRapidData("b_HideManualSensorFunc");
                    // Hide the sensor interface if the RAPID flag is true
                    bool hide = System.Convert.ToBoolean(manualSensorFunc.Value.ToString());
                    if (hide)
                    {
                        _groupBox.Visible = false;
                    }
                    else
                    {
                        _groupBox.Visible = true;
                    }
                }
                catch
                {
                    _groupBox.Visible = true;
                }
                finally
                {
                    // Disposes the data handle whether the lookup succeeded or threw.
                    if (manualSensorFunc != null)
                    {
                        manualSensorFunc.Dispose();
                        manualSensorFunc = null;
                    }
                    c.Dispose();
                }
            }
        }

        // Inits the data in the class
        public void Init()
        {
            // Local instance of ArcDclWrapper            
            _arcDclWrapper = new ArcDclWrapper();

            // Get an instance of ArcSystemData
            _arcSystemData = new ArcSystemData();

            // Init local variables to private members
            _signalSensor = _arcSystemData.SignalSensor;
            // The signal names must be set before RefreshSensor, since it calls SensorOn with
            // _signalSensor.
            _signalSensorValues = _arcSystemData.SignalSensorValues;

            // Refresh the GUI
            RefreshSensor();
        }

        private void RefreshSensor()
        {
            // A GeneralException or any other exception in the steps below ends in the same
            // warning and leaves the button untoggled and the whole control disabled.
            try
            {
                bool sensorOption = _arcSystemData.ArcSensorOptionInstalled();
                // If no option disable both picturebutton and TpsControl
                _picBoxSensor.Enabled = sensorOption;
                // Disabling the whole control, not just the button, also locks the joint combo box
                // when the option is missing.
                this.Enabled = sensorOption;
                if (sensorOption)
                {
                    // Get the scale factors used to transpose the sensor data to right values
                    GetScaleFactors();

                    // GetScaleFactors, called just above, may already have disabled the control
                    // and returned; these steps still run, create the timer and may toggle the
                    // button, but nothing here re-enables the control.
                    _timer = new System.Windows.Forms.Timer();

                    // 
                    // timer
                    // 
                    this._timer.Interval = 1000;
                    // One tick per second; each tick checks the sensor signal and redraws the
                    // three values.
                    this._timer.Tick += new System.EventHandler(this._timer_Tick);

                    // Resets the joint selection to the Off entry each time this runs.
                    this.comboJointNr.SelectedIndex = 0;

                    // The button state is taken from the controller, so if the sensor output is
                    // already on when Init runs, the button shows it toggled and readings start at
                    // once.
                    if (SensorOn())
                    {
                        _timer.Enabled = true;
                        lblSensorOnOff.Text = _tpsRm.GetString("OPT560_COMMON_TXT_ON");
                        _picBoxSensor.Toggled = true;
                    }
                    else
                    {
                        _timer.Enabled = false;
                        lblSensorOnOff.Text = _tpsRm.GetString("OPT560_COMMON_TXT_OFF");
                        _picBoxSensor.Toggled = false;
                        lblYVal.Text = "---";
                        lblZVal.Text = "---";
                        lblGapVal.Text = "---";
                    }
                }
            }
            catch (GeneralException)
            {
                GTPUMessageBox.Show(null, null, _tpsRm.GetString("OPT560_AWMAN_TXT_ERR_READSENSCALDATA"),
                                    _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                _picBoxSensor.Toggled = false;
                _picBoxSensor.Enabled = false;
                this.Enabled = false;
            }
            catch (Exception)
            {
                GTPUMessageBox.Show(null, null, _tpsRm.GetString("OPT560_AWMAN_TXT_ERR_READSENSCALDATA"),
                                    _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                _picBoxSensor.Toggled = false;
                _picBoxSensor.Enabled = false;
                this.Enabled = false;
            }
        }

		/// <summary>
		/// Periodically reads and shows the sensor values
		/// </summary>
		private void _timer_Tick(object sender, System.EventArgs e)
		{
            Double val = 0.0;
			
			// The signal is re-read on every tick, so when the sensor output is turned off, the
			// readings turn into dashes within about a second while the timer keeps running.
			if(this.SensorOn())
			{
				try
				{
                    _arcDclWrapper.ReadSignal(_signalSensorValues, out val);
					// Each tick flips the values output: a read of 0.0 writes 1.0 and anything
					// else writes 0.0, so the output alternates on successive ticks.
					if (val == 0.0)
					{
                        _arcDclWrapper.WriteSignal(_signalSensorValues, 1.0);
					}
					else
					{
                        _arcDclWrapper.WriteSignal(_signalSensorValues, 0.0);
					}

					// Y is shown relative to its calibration offset like Z; gap is shown as read.
					// Both are rounded the same way as Z.
					this._yVal = _arcSystemData.GetSensorValueY();
					// Example: a raw Y of 12.3456 with an offset of 2.0 gives 10.3456, which is
					// shown as 10.35.
					this._dVal = this._yVal - this._y_offset;
                    // decimal.Round with two places rounds a midpoint to the even digit, so 0.125
                    // is shown as 0.12 and 0.135 as 0.14.
                    this._dVal = decimal.ToDouble(decimal.Round(Convert.ToDecimal(this._dVal), 2));
					lblYVal.Text = this._dVal.ToString();

					this._zVal = _arcSystemData.GetSensorValueZ();
					this._dVal = this._zVal - this._z_offset;
                    this._dVal = decimal.ToDouble(decimal.Round(Convert.ToDecimal(this._dVal), 2));
                    lblZVal.Text    = this._dVal.ToString();

					this._gapVal = _arcSystemData.GetSensorValueGap();
					this._dVal = this._gapVal;
                    this._dVal = decimal.ToDouble(decimal.Round(Convert.ToDecimal(this._dVal), 2));
                    lblGapVal.Text  = this._dVal.ToString();
				}
                catch (GeneralException)
                {
                    // A failed read or write shows the not-available text in all three fields,
                    // overwriting any value already set on this tick.
                    lblYVal.Text    = _tpsRm.GetString("OPT560_COMMON_NA");
                    lblZVal.Text    = _tpsRm.GetString("OPT560_COMMON_NA");
                    lblGapVal.Text  = _tpsRm.GetString("OPT560_COMMON_NA");
                }
			}
			else
			{		
				lblYVal.Text    = "---";
				lblZVal.Text    = "---";
                lblGapVal.Text  = "---";
			}
		}

		/// <summary>
		/// Get the index for the joint
		/// </summary>
		private void comboJointNr_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
                // Index 0 is the Off entry and is sent as -1; indexes 1 to 6 match the joint
                // numbers in the list and are passed unchanged.
                if (this.comboJointNr.SelectedIndex == 0)
                {
                    this._arcSystemData.SetSensorJoint(-1);
                }
                else
                {
                    this._arcSystemData.SetSensorJoint(this.comboJointNr.SelectedIndex);
                }
				// The old readings belong to the previously selected joint, so they are cleared;
				// the next tick with the sensor on refills them.
				lblYVal.Text = "---";
				lblZVal.Text = "---";
				lblGapVal.Text = "---";
			}
			catch (GeneralException ex) 
			{
				// The sensor still tracks the previous joint, so the controller's reason is shown.
				GTPUMessageBox.Show(this.Parent.Parent, null, ex.Message
					, _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Reads the original position from the offset variable calib_var_offs,
		/// these values are used to scale the sensor variables so that zero is in right position
		/// </summary>
		private void GetScaleFactors()
		{
            string _activeTask;
            int _processId;
            string calibOffsetVarName = string.Empty;
		    RapidSymbol[] calVariables = null;

            try
            {
                // Any GeneralException from the task, system number, configuration reads or symbol
                // search lands in the first catch, which zeroes both offsets and disables the
                // control.
                _activeTask = _arcSystemData.GetActiveWeldTask();
                _processId = _arcSystemData.GetSelectedSystem();

                // Example: process 1 and task TASK1 give the configuration instance name
                // ARC1_SENS_TASK1.
                string sensorClassInstance = "ARC" + _processId + "_SENS_" + _activeTask;

                using (Controller c = new Controller())
                {
                    // Two configuration lookups: the sensor class instance names a sensor
                    // properties entry, and that entry names the RAPID variable holding the
                    // calibration offset.
                    string sensor = c.Configuration.Read("PROC", "ARC_SENSOR_CLASS", sensorClassInstance, "use_sensor_prop");
                    calibOffsetVarName = c.Configuration.Read("PROC", "ARC_SENSOR_PROP", sensor, "calib_var_offs_name");
                }

                // Get the pos data holding the sensor calibration offset
                calVariables = _arcDclWrapper.GetDataByType(_activeTask, "pos", SymbolSearchMethod.Block, calibOffsetVarName);
            }
            catch (GeneralException)
            {
                this._y_offset = 0.0;
                this._z_offset = 0.0;
                GTPUMessageBox.Show(null, null, _tpsRm.GetString("OPT560_AWMAN_TXT_ERR_READSENSCALDATA"),
                                    _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                _picBoxSensor.Toggled = false;
                _picBoxSensor.Enabled = false;
                this.Enabled = false;
                return;
            }

            try
            {
                // When no matching pos exists, the warning is shown but the control stays enabled,
                // and the offsets keep their previous values, which are 0.0 unless an earlier call
                // set them.
                if (calVariables.Length < 1)
                {
                    GTPUMessageBox.Show(null, null, _tpsRm.GetString("OPT560_AWMAN_TXT_ERR_READSENSCALDATA"),
                                        _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }
                // Only the first match is used; its value is read as a string and parsed into a
                // Pos, whose Y and Z become the offsets.
                string val = _arcDclWrapper.ReadAwData(calVariables[0].Scope);

                Pos pos = new DRAVEVIO.Robotics.Controllers.RapidDomain.Pos();
                pos.FillFromString(val);

                this._y_offset = pos.Y;
                this._z_offset = pos.Z;
			}
			catch (GeneralException) 
			{
                this._y_offset = 0.0;
                this._z_offset = 0.0;
				GTPUMessageBox.Show(null, null, _tpsRm.GetString("OPT560_AWMAN_TXT_ERR_READSENSCALDATA"),
					_tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                _picBoxSensor.Toggled = false;
                _picBoxSensor.Enabled = false;
                this.Enabled = false;
                return;
			}
            finally
            {
                // Runs on every exit, including the early returns, and disposes each returned
                // symbol.
                if (calVariables != null)
                {
                    foreach (RapidSymbol n in calVariables)
                    {
                        if (n != null)
                        {
                            n.Dispose();
                        }
                    }
                    calVariables = null;
                }
            }
        }
        
        internal void WeldingRobotChanged()
        {
        }
	}
}
