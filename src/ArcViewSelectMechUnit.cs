/*
 * Lets the user pick the active welding robot from a single-column list of the welding robots
 * reported by ArcSystemData. UpdateList fills the list, tags each item with its MechanicalUnit and
 * preselects the one whose name matches the active robot. Activating an item stores it in
 * _currentMechUnit and shows its name in LabelItem. The action button writes _currentMechUnit back
 * as the active welding robot before running the base handler. Blocking flags and the robot name
 * are read from the welding system once, at construction.
 */
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System;
using System.Drawing;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Summary description for ArcViewSelectMechUnit.
    /// </summary>
    /// 
    public class ArcViewSelectMechUnit : ArcCtrlMasterDlg_Input1
    {
        DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu _mainMenu;
        DRAVEVIO.Robotics.Tps.Windows.Forms.ListView _listView;
        DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader _col1;
        System.Windows.Forms.ImageList _imageList;


        /// <summary>
        /// Last unit chosen, either by UpdateList's name match or by item activation;
        /// ActionItem_Click writes this value, not the list's current selection.
        /// </summary>
        DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit _currentMechUnit;
        ArcSystemData _arcSystemData;

        Tps.Resources.TpsResourceManager _tpsRm = new
        Tps.Resources.TpsResourceManager(
        "DRAVEVIO.Robotics.Processes.Arc.Resources.strings", Taf.Base.TafAssembly.Load("FlexPendantArcTexts.dll"));

        /// <summary>
        /// One try covers every step, so a GeneralException from any of them skips all steps after
        /// it.
        /// </summary>
        public ArcViewSelectMechUnit()
        {
            try
            {
                _arcSystemData = new ArcSystemData();

                InitializeComponent();

                UpdateList();
                CheckBlockingStatus();
                PrintWeldingRobotName();
            }
            catch (GeneralException)
            {;}
        }


        /// <summary>
        /// Each call clears the items first, so repeated calls do not duplicate robots. If
        /// GetWeldingRobots returns null the list stays empty. If no name matches the active robot,
        /// nothing is selected and _currentMechUnit keeps its earlier value.
        /// </summary>
        public void UpdateList()
        {
            try
            {
                DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem currentItem = null;

                string _currentWeldingRobot = _arcSystemData.ActiveWeldRobotName;

                // Layout stays suspended until ResumeLayout in finally, also after a failed read.
                _listView.SuspendLayout();
                _listView.Items.Clear();
                DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem listViewItem;
                DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit[] weldingRobots = _arcSystemData.GetWeldingRobots();

                if (weldingRobots != null)
                {
                    foreach (DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit mechUnit in weldingRobots)
                    {
                        // The Tag carries the MechanicalUnit that ListView_Click casts back;
                        // ImageIndex 0 refers to the single image added to _imageList.
                        listViewItem = new Tps.Windows.Forms.ListViewItem(mechUnit.Name);
                        listViewItem.ImageIndex = 0;
                        listViewItem.Tag = mechUnit;
                        _listView.Items.Add(listViewItem);
                        if (mechUnit.Name == _currentWeldingRobot)
                        {
                            currentItem = listViewItem;
                            this._currentMechUnit = mechUnit;
                            LabelItem.Text = mechUnit.Name;
                        }
                    }
                    // The selection is set after sorting, from the item's Index at that point, so
                    // it follows the item rather than its insertion position.
                    _listView.Sort();// ListViewItemCollection Sort
                    // Plocka fram den i systemet valda roboten ur  listan
                    if (currentItem != null)
                        _listView.SelectedIndex = currentItem.Index;
                }
            }
            // A GeneralException has probably been thrown by readstatus - already handled elsewhere!
            catch (GeneralException)
            {; }
            finally
            {
                _listView.ResumeLayout();
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The IsDisposed check keeps a repeated Dispose from disposing these twice; any
                // exception is traced instead of thrown.
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (_arcSystemData != null)
                            _arcSystemData.Dispose();
                        _arcSystemData = null;

                        if (_listView != null)
                        {
                            _listView.Dispose();
                            _listView = null;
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
        /// The column width equals the list width of 636, so one column spans the view;
        /// ItemActivate, not a plain click, drives ListView_Click.
        /// </summary>
        private void InitializeComponent()
        {
            // New mechanical Unit
            _col1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
            _col1.Text = _tpsRm.GetString("OPT560_MAW_TXT_WELDROBOTS");
            _col1.Width = 636;

            this._imageList = new System.Windows.Forms.ImageList();

            this._imageList.ImageSize = new System.Drawing.Size(32, 32);
            this._imageList.Images.Add(_tpsRm.GetImage("TpsQuickSetMechUnitRobot.png"));

            _listView = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
            _listView.Location = new Point(2,-1);
            _listView.Size = new Size(636, 224);
            _listView.View = System.Windows.Forms.View.Details;
            _listView.BackColor = Color.White;
            _listView.SmallImageList = this._imageList;
            _listView.LargeImageList = this._imageList;
            _listView.Columns.Add(this._col1);
            _listView.ShowNumberOfItems = true;
            _listView.ShowSelection = true;
            _listView.MultiSelect = false;
            _listView.ItemActivate += new System.EventHandler(ListView_Click);

            _mainMenu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
            Menu = _mainMenu;

            MainPanel.Controls.Add(_listView);

            CancelItemEnabled = true;
            ActionItemEnabled = true;

            this.Text = _tpsRm.GetString("OPT560_MAW_TXT_SELWELDCAPTION");
            LabelDescription.Text = _tpsRm.GetString("OPT560_MAW_TXT_SELWELDROBDESCR");
            LabelItemType.Text = _tpsRm.GetString("VIEWJOG_TXT_CSEL");
            LabelAction.Text = _tpsRm.GetString("OPT560_MAW_TXT_SELWELDROBOTS");

            // Nollställ label så att ActionItem blir disabled först
             LabelItem.Text = "";
        }

        /// <summary>
        /// Acts only when the list has a selection and _currentMechUnit has a non-empty name; if
        /// SetActiveWeldingRobot throws a GeneralException, the base handler is skipped.
        /// </summary>
        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            try
            {
            if (_listView.SelectedItem != null)
                if (_currentMechUnit.Name != "")
                {
                    //Set selected active weld robot
                    _arcSystemData.SetActiveWeldingRobot(_currentMechUnit);
                    base.ActionItem_Click(sender, e);
                }
            }
            // A GeneralException has probably been thrown by readstatus - already handled elsewhere!
            catch (GeneralException)
            {; }
            }

            /// <summary>
            /// Cancel Welding Robot
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            protected override void CancelItem_Click(object sender, EventArgs e)
        {
            base.CancelItem_Click(sender, e);
        }


        /// <summary>
        ///Selects mechanical unit to edit data on
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_Click(object sender, EventArgs e)
        {
            // SelectedIndex indexes Items directly, so the cast reads the activated row's
            // MechanicalUnit; Invalidate then redraws the list.
            int index = _listView.SelectedIndex;
            _currentMechUnit = (DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit)
                   _listView.Items[index].Tag;

            LabelItem.Text = _currentMechUnit.Name;

            _listView.Invalidate();
        }
        #endregion

        /// <summary>
        /// Unlike the manual-functions view, this reads all four flags from the welding system
        /// whatever the operating mode; a failure midway keeps the flags already set.
        /// </summary>
        private void CheckBlockingStatus()
        {

            try

            {
                //Get Blocking Status from Welding System
                BlockWelding = _arcSystemData.GetBlockWelding();
                BlockWeaving = _arcSystemData.GetBlockWeaving();
                BlockTracking = _arcSystemData.GetBlockTracking();
                BlockAll = _arcSystemData.GetBlockAll(); 
            }
            // A GeneralException has probably been thrown by readstatus - already handled elsewhere!
            catch (GeneralException)
            {;}
        }

        /// <summary>
        /// Unlike the manual-functions view, this sets WeldingRobot without checking
        /// MrsArcOptionInstalled.
        /// </summary>
        private void PrintWeldingRobotName()
        {

            try

            {
                //Get Active Weld Robot from Weld System
                WeldingRobot = _arcSystemData.ActiveWeldRobotName;
            }
            // A GeneralException has probably been thrown by readstatus - already handled elsewhere!
            catch (GeneralException)
            {; }
        }
    }
}
