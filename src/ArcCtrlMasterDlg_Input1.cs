using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Summary description for ArcCtrlMasterDlg_Input1.
    /// </summary>
    public class ArcCtrlMasterDlg_Input1 : GTPUMasterDialog_Input1
    {
        /// <summary>
        /// All blocking flags and the welding robot live in this drop-down. The properties forward
        /// to it, so they throw once Dispose has set it to null.
        /// </summary>
        MasterDlgDropDownControl _dropDown;
        /// <summary>
        /// Protected here, unlike the public property on ArcCtrlMasterDlg.
        /// </summary>
        protected bool DropDownExpanded
        {
            get
            {
                return _dropDown.Expanded;
            }
            set
            {
                _dropDown.Expanded = value;
            }
        }

        /// <summary>
        /// Property that gets and sets whether the program blocking indicator
        /// is visible or not
        /// </summary>
        /// <returns>True if the program blocking indicator is hidden</returns>
        public bool HideBlockingIndicator
        {
            get
            {
                return !_dropDown.Visible;
            }
            set
            {
                // True hides the drop-down and false shows it.
                _dropDown.Visible = !value;
            }
        }

        public ArcCtrlMasterDlg_Input1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Property that gets or sets whether welding functions are blocked or not
        /// If true, you should not be able to strike arc, set weld data or start 
        /// weld tuning
        /// </summary>
        /// <returns>True if welding functions are blocked</returns>
        public bool BlockWelding
        {
            get
            {
                return _dropDown.BlockWelding;
            }
            set
            {
                _dropDown.BlockWelding = value;
            }
        }

        /// <summary>
        /// Property that gets and sets whether weaving functions are blocked or not
        /// If true, you should not be able to enable weaving in any way or 
        /// start weave tuning
        /// </summary>
        /// <returns>True if welding functions are blocked</returns>
        public bool BlockWeaving
        {
            get
            {
                return _dropDown.BlockWeaving;
            }
            set
            {
                _dropDown.BlockWeaving = value;
            }
        }

        /// <summary>
        /// Property that gets and sets whether tracking functions are blocked or not
        /// If true, you should not be able to start a schedule with tracking on,
        /// or to schedule tracking data
        /// </summary>
        /// <returns>True if welding functions are blocked</returns>
        public bool BlockTracking
        {
            get
            {
                return _dropDown.BlockTracking;
            }
            set
            {
                _dropDown.BlockTracking = value;
            }
        }

        /// <summary>
        /// Property that gets and sets wether all welding functions are blocked or not
        /// </summary>
        /// <returns>True if all welding functions are blocked</returns>
        public bool BlockAll
        {
            get
            {
                return _dropDown.BlockAll;
            }
            set
            {
                _dropDown.BlockAll = value;
            }
        }

        /// <summary>
        /// This has no state of its own; getter and setter go straight to the drop-down.
        /// </summary>
        public string WeldingRobot
        {
            get
            {
                return _dropDown.WeldingRobot;
            }
            set
            {
                _dropDown.WeldingRobot = value;
            }
        }

        /// <summary>
        /// Dispose pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The guard keeps the drop-down from being released twice. base.Dispose still runs
                // on every call.
                if ( !this.IsDisposed )
                {
                    if (disposing)
                    {
                        if(_dropDown != null)
                        {
                            _dropDown.Dispose();
                            _dropDown = null;
                        }
                    }
                }
                base.Dispose(disposing);				
            }
            catch(Exception ex)
            {
				// Failures during dispose are traced and not rethrown.
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// Method for initializing components to the object
        /// </summary>
        private void InitializeComponent()
        {
            _dropDown = new MasterDlgDropDownControl();
            _dropDown.WeldingRobotChanged += new EventHandler(_dropDown_WeldingRobotChanged);

            Controls.Add(_dropDown);
            _dropDown.BringToFront();
        }

        private void _dropDown_WeldingRobotChanged(object sender, EventArgs e)
        {
            // Only changes made in the drop-down arrive here. Override
            // WeldingRobotChangedByDropDown to react to them.
            WeldingRobotChangedByDropDown();
        }

        /// <summary>
        /// This method is the same as WeldingRobotChanged, but this event method will only
        /// be fired if the user changes welding robot from the drop down
        /// </summary>
        public virtual void WeldingRobotChangedByDropDown()
        {
        }
    }
}
