/*
 * Shows four toggle buttons that let the operator block or release welding, weaving, tracking, or
 * all of them, and writes the choice through ArcSystemData. The constructor loads the current
 * flags into the buttons, then reads them again to find out whether a system signal is causing a
 * block. Clicking a button changes only its own toggle state and its label. Nothing reaches the
 * controller until Apply or OK calls BlockProcess, whose outcome in _result decides whether OK
 * closes the dialog. Blocking all also disables the other three buttons until it is released.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using CheckBox = DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using GTPUMessageBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox;
using TpsFont = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    public class ArcManualFunctionsBlocking : ArcCtrlMasterDlg_Input1
    {
        #region declaration

        /// <summary>
        /// Every caption, label text and button image on this dialog is loaded through this manager
        /// from the named resource assembly.
        /// </summary>
        TpsResourceManager _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));
        /// <summary>
        /// Used both as the left margin and as the gap between buttons: a button at index i is
        /// placed at x = 70 + i * (70 + width), so buttons 100 wide land at x 70, 240, 410 and 580.
        /// </summary>
        private const int _xPadding = 70;
        /// <summary>
        /// Starts as Cancel. BlockProcess sets it to OK at entry and back to Cancel on a
        /// GeneralException, and only ActionItem_Click reads it.
        /// </summary>
        private DialogResult _result = DialogResult.Cancel;
        private MainMenu _mainMenu;
        private ArcSystemData _arcSystemData;
        //
        private ArcToggleButton _picBoxWeldBlocked;
        private ArcToggleButton _picBoxWeaveBlocked;
        private ArcToggleButton _picBoxTrackBlocked;
        private ArcToggleButton _picBoxAllBlocked;

        private Image _bmpWeldingBlockedUp;
        private Image _bmpWeldingBlockedDown;
        private Image _bmpWeldingActiveUp;
        private Image _bmpWeldingActiveDown;
        private Image _bmpWeavingBlockedUp;
        private Image _bmpWeavingBlockedDown;
        private Image _bmpWeavingActiveUp;
        private Image _bmpWeavingActiveDown;
        private Image _bmpTrackingBlockedUp;
        private Image _bmpTrackingBlockedDown;
        private Image _bmpTrackingActiveUp;
        private Image _bmpTrackingActiveDown;
        private Image _bmpAllBlockedUp;
        private Image _bmpAllBlockedDown;
        private Image _bmpAllActiveUp;
        private Image _bmpAllActiveDown;
        private Image _bmpWeldingActiveGrey;
        private Image _bmpWeldingBlockedGrey;
        private Image _bmpWeavingActiveGrey;
        private Image _bmpWeavingBlockedGrey;
        private Image _bmpTrackingActiveGrey;
        private Image _bmpTrackingBlockedGrey;
        private Image _bmpChecked;
        private Image _bmpUnChecked;
        private Label _lblWelding;
        private Label _lblWeaving;
        private Label _lblTracking;
        private Label _lblAll;
        private MenuItem _miApply;
        /// <summary>
        /// Created only when _mArc is true, so it stays null otherwise; BlockProcess tests for null
        /// before reading Checked.
        /// </summary>
        private CheckBox _checkBlockCfg;
        /// <summary>
        /// Parallel to _lblArray: index i pairs a button with the label placed under it in the
        /// layout loop of InitializeComponent.
        /// </summary>
        private ArrayList _picBoxArray;
        private ArrayList _lblArray;
        /// <summary>
        /// Must be set before InitializeComponent runs, because that method reads it to decide
        /// whether to build _checkBlockCfg.
        /// </summary>
        private bool _mArc = false;
        #endregion
        /// <summary>
        /// The order matters: _mArc is read by InitializeComponent, and RefreshBlocking and
        /// CheckBlockingStatus need the buttons and labels to exist already.
        /// </summary>
        public ArcManualFunctionsBlocking()
        {
            _arcSystemData = new ArcSystemData();
            _mArc = _arcSystemData.MrsArcOptionInstalled();

            InitializeComponent();
            RefreshBlocking();
            CheckBlockingStatus();
            PrintWeldingRobotName();
        }

        /// <summary>
        /// Disposes _arcSystemData only on an explicit dispose of a form that is not yet disposed.
        /// Any exception, including one from the base class, is traced and swallowed.
        /// </summary>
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
                        }
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
            }
        }
        /// <summary>
        /// Label positions set per control here are provisional, since the loop below overwrites
        /// them. With a base width of 640 and buttons 100 wide, the free width is 240, so distance
        /// = 240 / 5 = 48 and deltaWidth = Convert.ToInt32(16.8) = 17. Each label then starts 17
        /// pixels left of its button and is 134 wide. The all-button gets no disabled images,
        /// because it is never disabled.
        /// </summary>
        private void InitializeComponent()
        {
            _picBoxWeldBlocked = new ArcToggleButton();
            _picBoxWeaveBlocked = new ArcToggleButton();
            _picBoxTrackBlocked = new ArcToggleButton();
            _picBoxAllBlocked = new ArcToggleButton();
            _lblWelding = new Label();
            _lblWeaving = new Label();
            _lblTracking = new Label();
            _lblAll = new Label();

            // Images
            _bmpWeldingBlockedUp = _tpsRm.GetImage("arcBlockingWeldX72up.gif");
            _bmpWeldingBlockedDown = _tpsRm.GetImage("arcBlockingWeldX72down.gif");
            _bmpWeldingActiveUp = _tpsRm.GetImage("arcBlockingWeld72up.gif");
            _bmpWeldingActiveDown = _tpsRm.GetImage("arcBlockingWeld72down.gif");
            _bmpWeldingActiveGrey = _tpsRm.GetImage("arcBlockingWeldGrey72up.gif");
            _bmpWeldingBlockedGrey = _tpsRm.GetImage("arcBlockingWeldXGrey72up.gif");
            _bmpWeavingBlockedUp = _tpsRm.GetImage("arcBlockingWeaveX72up.gif");
            _bmpWeavingBlockedDown = _tpsRm.GetImage("arcBlockingWeaveX72down.gif");
            _bmpWeavingActiveUp = _tpsRm.GetImage("arcBlockingWeave72up.gif");
            _bmpWeavingActiveDown = _tpsRm.GetImage("arcBlockingWeave72down.gif");
            _bmpWeavingActiveGrey = _tpsRm.GetImage("arcBlockingWeaveGrey72up.gif");
            _bmpWeavingBlockedGrey = _tpsRm.GetImage("arcBlockingWeaveXGrey72up.gif");
            _bmpTrackingBlockedUp = _tpsRm.GetImage("arcBlockingTrackingX72up.gif");
            _bmpTrackingBlockedDown = _tpsRm.GetImage("arcBlockingTrackingX72down.gif");
            _bmpTrackingActiveUp = _tpsRm.GetImage("arcBlockingTracking72up.gif");
            _bmpTrackingActiveDown = _tpsRm.GetImage("arcBlockingTracking72down.gif");
            _bmpTrackingActiveGrey = _tpsRm.GetImage("arcBlockingTrackingGrey72up.gif");
            _bmpTrackingBlockedGrey = _tpsRm.GetImage("arcBlockingTrackingXGrey72up.gif");
            _bmpAllBlockedUp = _tpsRm.GetImage("arcBlockingAllX72up.gif");
            _bmpAllBlockedDown = _tpsRm.GetImage("arcBlockingAllX72down.gif");
            _bmpAllActiveUp = _tpsRm.GetImage("arcBlockingAll72up.gif");
            _bmpAllActiveDown = _tpsRm.GetImage("arcBlockingAll72down.gif");

            _bmpChecked = _tpsRm.GetImage("TpsCheckBoxChecked.bmp");
            _bmpUnChecked = _tpsRm.GetImage("TpsCheckBoxUnChecked.bmp");

            _picBoxArray = new ArrayList();
            _picBoxArray.Add(_picBoxWeldBlocked);
            _picBoxArray.Add(_picBoxWeaveBlocked);
            _picBoxArray.Add(_picBoxTrackBlocked);
            _picBoxArray.Add(_picBoxAllBlocked);

            // _picBoxWeldBlocked
            _picBoxWeldBlocked.Size = _bmpWeldingActiveUp.Size;
            _picBoxWeldBlocked.Click += new EventHandler(_picBoxWeldBlocked_Click);
            _picBoxWeldBlocked.UpImage = _bmpWeldingActiveUp;
            _picBoxWeldBlocked.DownImage = _bmpWeldingActiveDown;
            _picBoxWeldBlocked.DisabledImage = _bmpWeldingActiveGrey;
            _picBoxWeldBlocked.ToggledUpImage = _bmpWeldingBlockedUp;
            _picBoxWeldBlocked.ToggledDownImage = _bmpWeldingBlockedDown;
            _picBoxWeldBlocked.ToggledDisabledImage = _bmpWeldingBlockedGrey;

            // _picBoxWeaveBlocked
            _picBoxWeaveBlocked.Size = _bmpWeavingActiveUp.Size;
            _picBoxWeaveBlocked.Click += new EventHandler(_picBoxWeaveBlocked_Click);
            _picBoxWeaveBlocked.UpImage = _bmpWeavingActiveUp;
            _picBoxWeaveBlocked.DownImage = _bmpWeavingActiveDown;
            _picBoxWeaveBlocked.DisabledImage = _bmpWeavingActiveGrey;
            _picBoxWeaveBlocked.ToggledUpImage = _bmpWeavingBlockedUp;
            _picBoxWeaveBlocked.ToggledDownImage = _bmpWeavingBlockedDown;
            _picBoxWeaveBlocked.ToggledDisabledImage = _bmpWeavingBlockedGrey;

            // _picBoxTrackBlocked
            _picBoxTrackBlocked.Size = _bmpTrackingActiveUp.Size;
            _picBoxTrackBlocked.Click += new EventHandler(_picBoxTrackBlocked_Click);
            _picBoxTrackBlocked.UpImage = _bmpTrackingActiveUp;
            _picBoxTrackBlocked.DownImage = _bmpTrackingActiveDown;
            _picBoxTrackBlocked.DisabledImage = _bmpTrackingActiveGrey;
            _picBoxTrackBlocked.ToggledUpImage = _bmpTrackingBlockedUp;
            _picBoxTrackBlocked.ToggledDownImage = _bmpTrackingBlockedDown;
            _picBoxTrackBlocked.ToggledDisabledImage = _bmpTrackingBlockedGrey;

            // _picBoxAllBlocked
            _picBoxAllBlocked.Size = _bmpAllActiveUp.Size;
            _picBoxAllBlocked.Click += new EventHandler(_picBoxAllBlocked_Click);
            _picBoxAllBlocked.UpImage = _bmpAllActiveUp;
            _picBoxAllBlocked.DownImage = _bmpAllActiveDown;
            _picBoxAllBlocked.ToggledUpImage = _bmpAllBlockedUp;
            _picBoxAllBlocked.ToggledDownImage = _bmpAllBlockedDown;

            _lblArray = new ArrayList();
            _lblArray.Add(_lblWelding);
            _lblArray.Add(_lblWeaving);
            _lblArray.Add(_lblTracking);
            _lblArray.Add(_lblAll);

            // _lblWelding
            _lblWelding.Size = new Size(_picBoxWeldBlocked.Width, 40);
            _lblWelding.Location = new Point(_picBoxWeldBlocked.Left, _picBoxWeldBlocked.Top + _picBoxWeldBlocked.Height + 10);
            _lblWelding.Font = TpsFont.Font11b;
            _lblWelding.TextAlign = ContentAlignment.TopCenter;
            // _lblWeaving
            _lblWeaving.Size = new Size(_picBoxWeaveBlocked.Width, 40);
            _lblWeaving.Location = new Point(_picBoxWeaveBlocked.Left, _picBoxWeaveBlocked.Top + _picBoxWeaveBlocked.Height + 10);
            _lblWeaving.Font = TpsFont.Font11b;
            _lblWeaving.TextAlign = ContentAlignment.TopCenter;
            // _lblTracking
            _lblTracking.Size = new Size(_picBoxTrackBlocked.Width, 40);
            _lblTracking.Location = new Point(_picBoxTrackBlocked.Left, _picBoxTrackBlocked.Top + _picBoxTrackBlocked.Height + 10);
            _lblTracking.Font = TpsFont.Font11b;
            _lblTracking.TextAlign = ContentAlignment.TopCenter;
            // _lblAll
            _lblAll.Size = new Size(_picBoxAllBlocked.Width + 65, 55);
            _lblAll.Location = new Point(_picBoxAllBlocked.Left, _picBoxAllBlocked.Top + _picBoxAllBlocked.Height + 10);
            _lblAll.Font = TpsFont.Font11b;
            _lblAll.TextAlign = ContentAlignment.TopCenter;

            int widthPic = _picBoxWeldBlocked.Width;
            int widthPanel = base.Width - (widthPic * _picBoxArray.Count);
            int distance = widthPanel / (_picBoxArray.Count + 1);
            int deltaWidth = Convert.ToInt32(0.35 * distance);

            for (int i = 0; i <= (_picBoxArray.Count - 1); i++)
            {
                ArcToggleButton Pic = (ArcToggleButton)_picBoxArray[i];
                Pic.Location = new Point(_xPadding + (i) * (_xPadding + Pic.Size.Width), 45);

                Label Lbl = (Label)_lblArray[i];
                Lbl.Location = new Point(Pic.Location.X - deltaWidth, Pic.Top + Pic.Height + 10);
                Lbl.Size = new Size(Pic.Width + (2 * deltaWidth), 55);
            }

            LabelAction.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_SELPROCTOBLOCK");
            LabelDescription.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_BLOCKDESCR");
            LabelItemType.Text = "";
            LabelItem.Text = "";

            _mainMenu = new MainMenu();
            Menu = _mainMenu;
            _miApply = new MenuItem();
            _miApply.Text = _tpsRm.GetString("COMMON_TXT_APPLY");
            _miApply.DockToRight = true;
            _miApply.Click += new EventHandler(_miApply_Click);
            _mainMenu.MenuItems.Add(_miApply);
                                                
            CancelItemEnabled = true;
            ActionItemEnabled = true;
            CancelItem.Text = _tpsRm.GetString("COMMON_TXT_CANCEL");
            ActionItem.Text = _tpsRm.GetString("COMMON_TXT_OK");
            
            // Main
            Text = _tpsRm.GetString("OPT560_AWBLK_TXT_CAPTION");
            MainPanel.Controls.Add(_picBoxWeldBlocked);
            MainPanel.Controls.Add(_picBoxWeaveBlocked);
            MainPanel.Controls.Add(_picBoxTrackBlocked);
            MainPanel.Controls.Add(_picBoxAllBlocked);
            MainPanel.Controls.Add(_lblWelding);
            MainPanel.Controls.Add(_lblWeaving);
            MainPanel.Controls.Add(_lblTracking);
            MainPanel.Controls.Add(_lblAll);

            if (_mArc == true)
            {
                _checkBlockCfg = new CheckBox();
                _checkBlockCfg.Size = new Size(555, 30);
                _checkBlockCfg.Font = TpsFont.Font11b;
                _checkBlockCfg.Checked = false;
                _checkBlockCfg.Location = new Point(85, _lblWelding.Top + _lblWelding.Size.Height);
                _checkBlockCfg.Text = _tpsRm.GetString("OPT560_AWBLK_TXT_USETHISCONFIG");
                MainPanel.Controls.Add(_checkBlockCfg);
            }
        }

        /// <summary>
        /// Shows the active welding robot's name only when _mArc is true. A GeneralException leaves
        /// WeldingRobot as it was.
        /// </summary>
        private void PrintWeldingRobotName()
        {
            if (_mArc == true)
            {
                try
                {
                    WeldingRobot = _arcSystemData.ActiveWeldRobotName;
                }
                catch (GeneralException)
                {
                }
            }
        }

        /// <summary>
        /// Writes the current selection and then re-reads the status, which can pop up the
        /// system-signal notice. The dialog stays open.
        /// </summary>
        private void _miApply_Click(object sender, EventArgs e)
        {
            BlockProcess();
            CheckBlockingStatus();
        }

        /// <summary>
        /// A failed write keeps the dialog open with a warning, so the operator can retry or
        /// cancel.
        /// </summary>
        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            BlockProcess();
            if (_result == DialogResult.Cancel)
            {
                GTPUMessageBox.Show(this, null, _tpsRm.GetString("OPT560_AWBLK_TXT_ERR_BLOCKVAR"), _tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
            }
            else
            {
                CloseMe();
            }
        }

        /// <summary>
        /// Closes without writing, so any toggles made since the last Apply are dropped.
        /// </summary>
        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// Sends all four button states, either to each welding robot or through the setters
        /// without a robot argument, and records success or failure in _result.
        /// </summary>
        private void BlockProcess()
        {
            _result = DialogResult.OK;
            // The per-robot branch runs only when _mArc is true and the config box exists and is
            // checked. In every other case the else branch runs.
            if (_mArc == true && _checkBlockCfg != null && _checkBlockCfg.Checked)
            {
                try
                {
                    MechanicalUnit[] weldrobots = _arcSystemData.GetWeldingRobots();
                    foreach (MechanicalUnit robot in weldrobots)
                    {
                        // A GeneralException on any robot or setter ends the loop. Robots already
                        // handled keep their new values, and the rest keep their old ones.
                        _arcSystemData.SetBlockWelding(robot, _picBoxWeldBlocked.Toggled);
                        _arcSystemData.SetBlockWeaving(robot, _picBoxWeaveBlocked.Toggled);
                        _arcSystemData.SetBlockTracking(robot, _picBoxTrackBlocked.Toggled);
                        _arcSystemData.SetBlockAll(robot, _picBoxAllBlocked.Toggled);
                    }
                    // Sets DropDownExpanded to false and back to true, but only when the drop-down
                    // is already expanded, so it is closed and reopened after the writes.
                    if (DropDownExpanded == true)
                    {
                        DropDownExpanded = false;
                        DropDownExpanded = true;
                    }
                }
                catch (GeneralException)
                {
                    _result = DialogResult.Cancel;
                }
            }
            else // no config BlockProcess
            {
                try
                {
                    // If one setter throws, the ones after it are skipped, so the flags can end up
                    // partly written.
                    _arcSystemData.SetBlockWelding(_picBoxWeldBlocked.Toggled);
                    _arcSystemData.SetBlockWeaving(_picBoxWeaveBlocked.Toggled);
                    _arcSystemData.SetBlockTracking(_picBoxTrackBlocked.Toggled);
                    _arcSystemData.SetBlockAll(_picBoxAllBlocked.Toggled);
                }
                catch (GeneralException)
                {
                    _result = DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Copies the four flags into the base-class Block properties. For each of welding, weaving
        /// and tracking that is blocked, it asks whether a system signal is causing the block on
        /// the active welding robot. The notice appears at most once, even if several signals
        /// apply.
        /// </summary>
        private void CheckBlockingStatus()
        {
            bool sysSignalBlock = false;
            MechanicalUnit robot = null;
            try
            {
                BlockWelding = _arcSystemData.GetBlockWelding();
                if (BlockWelding == true)
                {
                    if (robot == null)
                    {
                        // The robot is fetched on first need and then reused by the later checks,
                        // so it is looked up at most once per call.
                        robot = _arcSystemData.GetActiveWeldingRobot();
                    }
                    sysSignalBlock = sysSignalBlock || _arcSystemData.GetBlockWeldingSysSignal(robot);
                }
                BlockWeaving = _arcSystemData.GetBlockWeaving();
                if (BlockWeaving == true)
                {
                    if (robot == null)
                    {
                        robot = _arcSystemData.GetActiveWeldingRobot();
                    }
                    sysSignalBlock = sysSignalBlock || _arcSystemData.GetBlockWeavingSysSignal(robot);
                }
                BlockTracking = _arcSystemData.GetBlockTracking();
                if (BlockTracking == true)
                {
                    if (robot == null)
                    {
                        robot = _arcSystemData.GetActiveWeldingRobot();
                    }
                    sysSignalBlock = sysSignalBlock || _arcSystemData.GetBlockTrackingSysSignal(robot);
                }
                // No system-signal check is made for BlockAll.
                BlockAll = _arcSystemData.GetBlockAll();

                // If a GeneralException occurs earlier, this message is skipped and the properties
                // not yet assigned keep their previous values.
                if (sysSignalBlock)
                {
                    GTPUMessageBox.Show(this, null, _tpsRm.GetString("OPT560_BLK_TXT_SYSSIGBLOCK"), _tpsRm.GetString("OPT560_AWBLK_TXT_CAPTION"), MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
                }
            }
            catch (GeneralException)
            {
                //nothing here
            }
            finally
            {
                if (robot != null)
                {
                    robot = null;
                }
            }
        }

        /// <summary>
        /// Only the on-screen state changes here. The controller is updated when Apply or OK calls
        /// BlockProcess.
        /// </summary>
        private void _picBoxWeldBlocked_Click(object sender, EventArgs e)
        {
            _picBoxWeldBlocked.Toggled = !_picBoxWeldBlocked.Toggled;
            if (_picBoxWeldBlocked.Toggled == true) // Show as Blocked
            {
                _lblWelding.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WELDING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_BLOCKED");
            }
            else // Show as active
            {
                _lblWelding.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WELDING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_ACTIVE");
            }
        }

        private void _picBoxWeaveBlocked_Click(object sender, EventArgs e)
        {
            _picBoxWeaveBlocked.Toggled = !_picBoxWeaveBlocked.Toggled;
            if (_picBoxWeaveBlocked.Toggled == true) // Show as Blocked
            {
                _lblWeaving.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WEAVING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_BLOCKED");
            }
            else // Show as active
            {
                _lblWeaving.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WEAVING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_ACTIVE");
            }
        }

        private void _picBoxTrackBlocked_Click(object sender, EventArgs e)
        {
            _picBoxTrackBlocked.Toggled = !_picBoxTrackBlocked.Toggled;
            if (_picBoxTrackBlocked.Toggled == true) // Show as Blocked
            {
                _lblTracking.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_TRACKING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_BLOCKED");
            }
            else // Show as active
            {
                _lblTracking.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_TRACKING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_ACTIVE");
            }

        }
        /// <summary>
        /// Besides flipping its own state, this enables or disables the other three buttons. Their
        /// Toggled values are left as they are, so BlockProcess still writes them.
        /// </summary>
        private void _picBoxAllBlocked_Click(object sender, EventArgs e)
        {
            _picBoxAllBlocked.Toggled = !_picBoxAllBlocked.Toggled;
            if (_picBoxAllBlocked.Toggled == true) // Show as Blocked
            {
                DisableOnBlockAll();
                _lblAll.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_USGPRGSPEED");
                _lblAll.ForeColor = Color.Red;
            }
            else // Show as active
            {
                EnableOnBlockAllReleased();
                _lblAll.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_USGWLDSPEED");
                _lblAll.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// While disabled, these buttons show DisabledImage or ToggledDisabledImage, depending on
        /// their toggle state.
        /// </summary>
        private void DisableOnBlockAll()
        {
            _picBoxWeldBlocked.Enabled = false;
            _picBoxWeaveBlocked.Enabled = false;
            _picBoxTrackBlocked.Enabled = false;
        }

        private void EnableOnBlockAllReleased()
        {
            _picBoxWeldBlocked.Enabled = true;
            _picBoxWeaveBlocked.Enabled = true;
            _picBoxTrackBlocked.Enabled = true;
        }

        /// <summary>
        /// Reloads the flags for the newly selected robot before the base class handles the change.
        /// </summary>
        public override void WeldingRobotChangedByDropDown()
        {
            RefreshBlocking();
            base.WeldingRobotChangedByDropDown();
        }

        /// <summary>
        /// Setting Toggled here does not raise Click, so this method sets every label itself. All
        /// four reads happen before any label is touched, so if one read throws, every label keeps
        /// its old text.
        /// </summary>
        public void RefreshBlocking()// refresh without activating the control panel function event handler
        {
            try
            {
                _picBoxWeldBlocked.Toggled = _arcSystemData.GetBlockWelding();

                _picBoxWeaveBlocked.Toggled = _arcSystemData.GetBlockWeaving();
                _picBoxTrackBlocked.Toggled = _arcSystemData.GetBlockTracking();
                _picBoxAllBlocked.Toggled = _arcSystemData.GetBlockAll();

                // The all state is applied first, so the three other buttons are enabled or
                // disabled to match what the controller reports.
                if (_picBoxAllBlocked.Toggled == true) // Show as Blocked
                {
                    _lblAll.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_USGPRGSPEED");
                    _lblAll.ForeColor = Color.Red;

                    DisableOnBlockAll();
                }
                else // Show as active
                {
                    _lblAll.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_USGWLDSPEED");
                    _lblAll.ForeColor = Color.Black;

                    EnableOnBlockAllReleased();
                }


                if (_picBoxWeldBlocked.Toggled == false) // Show as active
                {
                    _lblWelding.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WELDING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_ACTIVE");
                }
                else // Show as Blocked
                {
                    _lblWelding.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WELDING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_BLOCKED");
                }
                if (_picBoxWeaveBlocked.Toggled == false) // Show as active
                {
                    _lblWeaving.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WEAVING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_ACTIVE");
                }
                else // Show as Blocked
                {
                    _lblWeaving.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_WEAVING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_BLOCKED");
                }
                if (_picBoxTrackBlocked.Toggled == false) // Show as active
                {
                    _lblTracking.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_TRACKING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_ACTIVE");
                }
                else // Show as Blocked
                {
                    _lblTracking.Text = _tpsRm.GetString("OPT560_AWEXE_TXT_TRACKING") + "\n" + _tpsRm.GetString("OPT560_AWMAN_TXT_BLOCKED");
                }
            }
            catch (GeneralException)
            {
            }
        }
    }
}
