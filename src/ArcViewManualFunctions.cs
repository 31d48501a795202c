/*
 * Hosts the manual-function dialog, with a wire-feed panel on the left and gas-purge and sensor
 * panels stacked on the right, all created in InitializeComponent. The view creates and owns one
 * ArcDclWrapper and one ArcSystemData, and it hands the wrapper to the wire-feed and gas panels.
 * Blocking flags are set from the controller's operating mode and the welding system at
 * construction. They are set again whenever the controller reports a mode change. A robot change
 * from the drop-down is passed to each child panel before the base handler runs.
 */
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Summary description for ArcViewManualFunctions.
    /// </summary>
    /// 
    public class ArcViewManualFunctions : ArcCtrlMasterDlg
    {
        DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu _mainMenu;

        /// <summary>
        /// Layout: the wire-feed panel at (2,0) is 315 high, and on the right gas at (314,0) takes
        /// 155 and sensor at (314,155) takes 160, so both columns total 315.
        /// </summary>
        ArcManualFunctionsWirefeed _arcWirefeed;
        ArcManualFunctionsGasPurge _arcGas;
        ArcManualFunctionsSensor _arcSensor;
        /// <summary>
        /// Created here and shared with the wire-feed and gas-purge panels; the wire-feed panel
        /// does not dispose it, this view's Dispose does.
        /// </summary>
        ArcDclWrapper _arcDclWrapper;
        ArcSystemData _arcSystemData;
        DRAVEVIO.Robotics.Controllers.Controller _controller;

        bool _sensorOption = false;
        bool _mArc = false;

        Tps.Resources.TpsResourceManager _tpsRM = new
        Tps.Resources.TpsResourceManager(
        "DRAVEVIO.Robotics.Processes.Arc.Resources.strings",Taf.Base.TafAssembly.Load("FlexPendantArcTexts.dll"));

        public ArcViewManualFunctions(DRAVEVIO.Robotics.Controllers.Controller controller)
        {
            _arcDclWrapper = new ArcDclWrapper();
            _arcSystemData = new ArcSystemData();
            _controller = controller;
            // Dispose removes this handler with a fresh delegate; that matches because delegate
            // equality compares target and method.
            _controller.OperatingModeChanged += new OperatingModeChangedEventHandler(_controller_OperatingModeChange);

            // InitializeComponent needs _arcDclWrapper already set, since it passes it to the
            // child panels.
            InitializeComponent();

            CheckBlockingStatus();
            PrintWeldingRobotName();
        }

        /// <summary>
        /// Write-only: stores the value and enables or disables the sensor panel, which
        /// InitializeComponent has already created by the time the constructor returns.
        /// </summary>
        public bool SensorOption
        {
            set
            {
                _sensorOption = value;
                _arcSensor.Enabled = value;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        _controller.OperatingModeChanged -= new OperatingModeChangedEventHandler(_controller_OperatingModeChange);

                        if (_arcDclWrapper != null)
                        {
                            _arcDclWrapper.Dispose();
                            _arcDclWrapper = null;
                        }

                        if (_arcSystemData != null)
                            _arcSystemData.Dispose();
                            _arcSystemData = null;

                        if (_arcWirefeed != null)
                        {
                            _arcWirefeed.Dispose();
                            _arcWirefeed = null;
                        }

                        if (_arcSensor != null)
                        {
                            _arcSensor.Dispose();
                            _arcSensor = null;
                        }

                        if (_arcGas != null)
                        {
                            _arcGas.Dispose();
                            _arcGas = null;
                        }
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
        }

		#region Component Designer generated code

        /// <summary>
        /// Close the manual functions view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            base.CloseMe();
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // Define subdialogs in panel
            _arcWirefeed = new ArcManualFunctionsWirefeed(_arcDclWrapper);
            _arcWirefeed.Location = new Point(2, 0);
            _arcWirefeed.Size = new Size(310,315);
 
            _arcGas = new ArcManualFunctionsGasPurge(_arcDclWrapper);
            _arcGas.Location = new Point(314, 0);
            _arcGas.Size = new Size(310,155);

            _arcSensor = new ArcManualFunctionsSensor();
            _arcSensor.Location = new Point(314, 155);
            _arcSensor.Size = new Size(310,160);

            _mainMenu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
            Menu = _mainMenu;


			MainPanel.Controls.Add(_arcWirefeed);
			MainPanel.Controls.Add(_arcGas);
            MainPanel.Controls.Add(_arcSensor);

			this.Size = new System.Drawing.Size(640, 390);

            CancelItemEnabled = true;
            CancelItem.Text = _tpsRM.GetString("OPT560_COMMON_TXT_CLOSE");
            this.Text = _tpsRM.GetString("OPT560_AWMAN_TXT_CAPTION");

        }
        #endregion

        /// <summary>
        /// In Auto mode with Autoinhib_on false, all four block flags are cleared without asking
        /// the welding system. In any other mode, or with Autoinhib_on true, each flag is read from
        /// ArcSystemData. A GeneralException midway keeps the flags already assigned and skips the
        /// rest.
        /// </summary>
        private void CheckBlockingStatus()
        {
            try
            {
                if ((_controller.OperatingMode == ControllerOperatingMode.Auto) && 
                    (_arcSystemData.Autoinhib_on == false))
                {
                    BlockWelding = false;
                    BlockWeaving = false;
                    BlockTracking = false;
                    BlockAll = false;
                }
                else
                {
                    //Get Blocking Status from Welding System
                    BlockWelding = _arcSystemData.GetBlockWelding();
                    BlockWeaving = _arcSystemData.GetBlockWeaving();
                    BlockTracking = _arcSystemData.GetBlockTracking();
                    BlockAll = _arcSystemData.GetBlockAll(); 
                }
            }
            // A GeneralException has probably been thrown by readstatus - already handled elsewhere!
            catch (GeneralException)
            {;}
        }
        /// <summary>
        /// Sets WeldingRobot only when MrsArcOptionInstalled returns true; otherwise WeldingRobot
        /// is not touched.
        /// </summary>
        private void PrintWeldingRobotName()
        {
            try
            {
                _mArc = _arcSystemData.MrsArcOptionInstalled();
                if (_mArc == true)
                {
                    WeldingRobot = _arcSystemData.ActiveWeldRobotName;
                }
            }
            // A GeneralException has probably been thrown by readstatus - already handled elsewhere!
            catch (GeneralException)
            {; }
        }


        /// <summary>
        /// Invoke runs InvokeOpModeChange on the thread that owns this control's handle and blocks
        /// the caller until it returns; the mode arguments are passed on but not used.
        /// </summary>
        private void _controller_OperatingModeChange(object sender, OperatingModeChangedEventArgs mode)
        {
            Invoke(new EventHandler(InvokeOpModeChange), new object[] { sender, mode });
        }

        private void InvokeOpModeChange(object sender, EventArgs e)
        {
            CheckBlockingStatus();

        }

        /// <summary>
        /// Forwards to the sensor panel; the constructor does not call it, so the caller decides
        /// when.
        /// </summary>
        public void Init()
        {
            _arcSensor.Init();
        }

        /// <summary>
        /// Each child panel is told about the new robot first; the base call must run last for exit
        /// to work.
        /// </summary>
        public override void WeldingRobotChangedByDropDown()
        {
            _arcSensor.WeldingRobotChanged();
            _arcWirefeed.WeldingRobotChanged();
            _arcGas.WeldingRobotChanged();

            // Common method nedan MÅSTE köras sist för att exit skall fungera
            base.WeldingRobotChangedByDropDown();
        }

    }
}
