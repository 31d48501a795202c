/*
 * Runs the arc welding desktop window. It shows a row of picture buttons, opens one dialog per
 * button and keeps the open dialog in _activeView. The constructor builds the bare controls. Init
 * must run next: it creates the system data, the controller and the executing view, subscribes to
 * events, lays out the buttons and syncs their state. Controller mode changes and welding robot
 * changes are handled on the window's thread. There they grey out tuning and blocking in Auto,
 * close those two dialogs and reload the block flags, which also reload whenever a dialog closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;

using DRAVEVIO.Robotics.Taf.Base;

using DRAVEVIO.Robotics.WinCore;

using DRAVEVIO.Robotics.Processes.Arc;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	public class ArcViewMainApp : ArcCtrlMasterDlg, ITacActivation
	{
		#region Private members

		enum CurrentView
		{
			None,
			Tuning,
			Blocking,
			ManualFunc,
			Settings
		}

		/// <summary>
		/// Y position shared by every desktop button; ArcDesktopLayout puts each label 100 pixels
		/// below it.
		/// </summary>
		private int _ySpacing = 120;
		/// <summary>
		/// Assumed width of each icon, used only to work out the horizontal gaps. The actual button
		/// width is used when stepping from one button to the next.
		/// </summary>
		private int _iconWidth = 96;
		private ITafSite _itafSite;
		private object _initData;

		//TP Components
		private ArcSystemData _arcSystemData;
		private ArcManualFunctionsBlocking _arcManFuncBlocking;
		private ArcViewSettings _arcViewSettings;
		private ArcViewManualFunctions _arcViewManualFunctions;
		private ArcViewTuning _arcViewTuning;
		private ArcViewExecuting _arcViewExecuting;
		private ArcViewSelectMechUnit _arcViewSelectMechUnit;
		/// <summary>
		/// The dialog currently opened from the desktop. It is set in ArcDesktopClicked and cleared
		/// by the close handlers. It is used to close tuning or blocking on a switch to Auto and to
		/// forward activation.
		/// </summary>
		private GTPUMasterDialog _activeView;

		/// <summary>
		/// Built in Init before the subscription, so _controller_OpModeChange always has a delegate
		/// to pass to Invoke.
		/// </summary>
		private EventHandler _invokeOpModeChangeEventHandler;

		/// <summary>
		/// Set by CheckMrsArcOption. When true, the select-robot button is shown and laid out, the
		/// robot name is printed and WeldingRobotChanged is subscribed.
		/// </summary>
		private bool _mArc = false;
		private DRAVEVIO.Robotics.Controllers.Controller _controller  = null;

		private Label _lblTuning;
		private Label _lblSettings;
		private Label _lblBlocking;
		private Label _lblManualFunctions;
		private Label _lblSelectWeldRobot;
		private TpsCtrlPicButtonEx _picTuning;
		private TpsCtrlPicButtonEx _picManualFunctions;
		private TpsCtrlPicButtonEx _picBlocking;
		private TpsCtrlPicButtonEx _picSettings;
		private TpsCtrlPicButtonEx _picSelectWeldRobot;

		private DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox _picRobotWareArc;
		private Image _bmpRWArcDesktop;
		private Image _picTuningUp;
		private Image _picTuningDown;
		private Image _picTuningUpGrey;
		
		private Image _picBlockingUp;
		private Image _picBlockingDown;
		private Image _picBlockingUpGrey;
		
		private Image _picManFuncUp;
		private Image _picManFuncDown;

		private Image _picSettingsUp;
		private Image _picSettingsDown;

		private Image _picSelWeldRobotUp;
		private Image _picSelWeldRobotDown;
		
		// Intro window
		private Panel _introPanel;
		private Label _lblLoading3;
		private Panel _pnlBorder;

		/// <summary>
		/// Gap between buttons, and before the first one, computed in ArcDesktopLayout.
		/// </summary>
		private int _xSpacing;

		/// <summary>
		/// Parallel lists: the button at index i owns the label at index i, both for layout and for
		/// disposal.
		/// </summary>
		private ArrayList _picBoxArray;
		private ArrayList _lblArray;

		/// <summary>
		/// Created as a field initializer, so strings and images from the text assembly are
		/// available before InitializeComponent reads the window title.
		/// </summary>
		private TpsResourceManager _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", DRAVEVIO.Robotics.Taf.Base.TafAssembly.Load("FlexPendantArcTexts.dll"));

		private ArcProgressWindow _progressWindow;

		#endregion

		#region Constructors
		/// <summary>
		/// Advances the shared progress window to 5 and creates the controls. Layout, controller
		/// and events wait for Init.
		/// </summary>
		public ArcViewMainApp(ArcProgressWindow progressWin)
		{
			_progressWindow = progressWin;
			_progressWindow.Value = 5;
			InitializeComponent();
		}
		#endregion

		#region Protected Callbacks

		/// <summary>
		/// Invoke is synchronous, so the handler runs on the window's thread before this returns.
		/// </summary>
		private void _controller_OpModeChange(object sender, OperatingModeChangedEventArgs e)
		{
			Invoke(_invokeOpModeChangeEventHandler, new object[] { sender, e });
		}

		/// <summary>
		/// The dialog is closed first, then the button images are switched, then the block flags
		/// are reloaded, so the flags reflect the new mode.
		/// </summary>
		private void InvokeOpModeChange(object sender, EventArgs e)
		{
			CloseViewOnAutoChange();
			CheckOperatingMode();
			CheckBlockingStatus();
		}

		/// <summary>
		/// Removes the handlers from the static ArcSystemData events first. A static event holding
		/// this instance's handler would otherwise keep the window reachable after disposal.
		/// Removal works with a new delegate because delegates with the same target and method
		/// compare equal. Any exception is traced and swallowed, so disposal never throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if(!IsDisposed)
				{
					if(disposing)
					{
						Unsubscribe2OpModeChange();
						ArcSystemData.TuningWindowHidden -= new EventHandler(_arcSystemData_TuningWindowHidden);

						if(_arcSystemData != null)
						{
							ArcSystemData.WeldingRobotChanged -= new EventHandler(_arcSystemData_WeldingRobotChanged);
							_arcSystemData.Dispose();
							_arcSystemData = null;
						}
						if (_arcManFuncBlocking != null)
						{
							_arcManFuncBlocking.Dispose();
							_arcManFuncBlocking = null;
						}
						if (_arcViewSettings != null)
						{
							_arcViewSettings.Dispose();
							_arcViewSettings = null;
						}
						if (_arcViewExecuting != null)
						{
							_arcViewExecuting.Dispose();
							_arcViewExecuting = null;
						}
						if (_arcViewTuning != null)
						{
							_arcViewTuning.Dispose();
							_arcViewTuning = null;
						}
						if (_arcViewManualFunctions != null)
						{
							_arcViewManualFunctions.Dispose();
							_arcViewManualFunctions = null;
						}
						if (_controller != null)
						{
							_controller.Dispose();
							_controller = null;
						}
						if(_lblLoading3 != null)
						{
							_lblLoading3.Dispose();
							_lblLoading3 = null;
						}
						if(_pnlBorder != null)
						{
							_pnlBorder.Dispose();
							_pnlBorder = null;
						}
						if(_introPanel != null)
						{
							_introPanel.Dispose();
							_introPanel = null;
						}
						
						// The buttons and labels are also children of MainPanel; here they are
						// disposed from the last entry back to the first.
						if(_picBoxArray != null)
						{
							for(int i = _picBoxArray.Count-1; i >= 0; --i)
								if(_picBoxArray[i] != null)
									((Control)_picBoxArray[i]).Dispose();
							_picBoxArray = null;
						}
						if(_lblArray != null)
						{
							for(int i = _lblArray.Count-1; i >= 0; --i)
								if(_lblArray[i] != null)
									((Control)_lblArray[i]).Dispose();
							_lblArray = null;
						}
					}
				}
				base.Dispose(disposing);
			}
			catch(Exception ex)
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
			}
		}
		#endregion

		#region Public Members
		/// <summary>
		/// Returns false only when CheckRapidBackgroundTaskStatus fails, in which case nothing is
		/// created. The progress value steps 10, 30, 60, 80, 100 as the parts come up.
		/// </summary>
		public bool Init()
		{
			bool init = true;

			if (CheckRapidBackgroundTaskStatus())
			{
				_progressWindow.Value = 10;

				_arcSystemData = new ArcSystemData();

				// Must come before ArcViewExecuting and ArcDesktopLayout, since both read _mArc to
				// decide on multi-robot handling and whether the select-robot button is laid out.
				CheckMrsArcOption();	// check whether the MRS option is installed or not

				// Created before Subscribe2OpModeChange, which skips the subscription silently
				// while _controller is null.
				_controller = new Controller();

				_progressWindow.Value = 30;

				_arcViewExecuting = new ArcViewExecuting(_controller, _mArc);
				Controls.Add(_arcViewExecuting);

				_progressWindow.Value = 60;

				_invokeOpModeChangeEventHandler = new System.EventHandler(this.InvokeOpModeChange);
				Subscribe2OpModeChange();
				Subscribe2TuningWindowHiddenEvt();

				ArcDesktopLayout();

				_progressWindow.Value = 80;

				// Initial sync of block flags, robot name and button state, the same calls the
				// event handlers repeat later.
				CheckBlockingStatus();
				PrintWeldingRobotName();	// Print the name of the robot that currently is selected in the MRS ARC tuning dialog.
				CheckOperatingMode();

				Controls.Remove(_introPanel);

				// The task is disposed after use. With no active task, tuning visibility in the
				// executing view is left unchanged.
				using(Task task = _arcSystemData.GetActiveTask())
				{
					if(task != null)
					{
						_arcViewExecuting.ShowOrHideTuning(task.ExecutionState);
					}
				}

				_progressWindow.Value = 100;
			}
			else
			{
				init = false;
			}
			return init;
		}
		#endregion

		#region Private Members

		//===============================================================================
		private void CloseViewOnAutoChange()
		{
			try
			{
				// Only the tuning and blocking dialogs are closed on a switch to Auto; manual
				// functions, settings and robot selection stay open. GeneralException is swallowed
				// so the rest of the mode change still runs.
				if (_activeView != null && _controller.OperatingMode == ControllerOperatingMode.Auto )
				{
					if (_activeView == _arcViewTuning || _activeView == _arcManFuncBlocking)
					{
						_activeView.CloseMe();
					}
				}
			}
			catch(GeneralException)
			{
			}
		}
		//===============================================================================
		private void Subscribe2OpModeChange()
		{
			if(_controller != null)
			{
				_controller.OperatingModeChanged += new OperatingModeChangedEventHandler(this._controller_OpModeChange);
			}
		}

		private void Unsubscribe2OpModeChange()
		{
			if(_controller != null)
			{
				_controller.OperatingModeChanged -= new OperatingModeChangedEventHandler(this._controller_OpModeChange);
			}
		}
		//===============================================================================
		private bool CheckRapidBackgroundTaskStatus()
		{
			return true;
		}
		//===============================================================================
		private void CheckOperatingMode()
		{
			// In Auto both the up and down images are the grey one, so a press shows no change,
			// and both buttons are disabled as well.
			if (_controller.OperatingMode == ControllerOperatingMode.Auto)
			{
				_picTuning.UpImage = _picTuningUpGrey;
				_picTuning.DownImage = _picTuningUpGrey;
				_picBlocking.UpImage = _picBlockingUpGrey;
				_picBlocking.DownImage = _picBlockingUpGrey;
				_picTuning.Enabled = false;
				_picBlocking.Enabled = false;
			}
			else
			{
				_picTuning.UpImage = _picTuningUp;
				_picTuning.DownImage = _picTuningDown;
				_picBlocking.UpImage = _picBlockingUp;
				_picBlocking.DownImage = _picBlockingDown;
				_picTuning.Enabled = true;
				_picBlocking.Enabled = true;
			}
		}
		//===============================================================================
		private void CheckBlockingStatus()
		{
			try
			{
				// In Auto with Autoinhib_on false, all four flags are forced to false whatever the
				// stored values. Otherwise, in any other mode or in Auto with Autoinhib_on true,
				// they are read from system data. If a read throws, flags set before it keep their
				// new values.
				if(_controller.OperatingMode == ControllerOperatingMode.Auto && _arcSystemData.Autoinhib_on == false)
				{
					BlockWelding = false;
					BlockWeaving = false;
					BlockTracking = false;
					BlockAll = false;
				}
				else
				{
					BlockWelding = _arcSystemData.GetBlockWelding();
					BlockWeaving = _arcSystemData.GetBlockWeaving();
					BlockTracking = _arcSystemData.GetBlockTracking();
					BlockAll = _arcSystemData.GetBlockAll();
				}
			}
			catch(GeneralException)
			{
			}
		}

		//===============================================================================
		private void PrintWeldingRobotName()
		{			
			try
			{
				// Only with the multi-robot option; otherwise WeldingRobot is never written.
				if(_mArc)
				{
					WeldingRobot = _arcSystemData.ActiveWeldRobotName;
				}
			}
			catch(GeneralException)
			{
			}
		}
		//===========================================================================
		private void CheckMrsArcOption()
		{
			try
			{
				// If this throws, _mArc stays false and the visibility and subscription lines are
				// skipped.
				_mArc = _arcSystemData.MrsArcOptionInstalled();
				
				_picSelectWeldRobot.Visible = _mArc;
				_lblSelectWeldRobot.Visible = _mArc;

				if (_mArc)
				{
					ArcSystemData.WeldingRobotChanged += new EventHandler(_arcSystemData_WeldingRobotChanged);
				}
			}
			catch(GeneralException)
			{
			}
		}
		//===============================================================================

		private void Subscribe2TuningWindowHiddenEvt()
		{
			// Subscribed whether or not the multi-robot option is present; Dispose removes it the
			// same way.
			ArcSystemData.TuningWindowHidden += new EventHandler(_arcSystemData_TuningWindowHidden);
		}

		//===================START initialize components  ==================

		private void InitializeComponent() 
		{
			//User defined design
			this._picTuning = new TpsCtrlPicButtonEx();
			this._picManualFunctions = new TpsCtrlPicButtonEx();
			this._picBlocking = new TpsCtrlPicButtonEx();
			this._picSettings = new TpsCtrlPicButtonEx();

			this._picRobotWareArc = new DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox();
			this._picSelectWeldRobot = new TpsCtrlPicButtonEx();

			this._lblBlocking = new Label();
			this._lblManualFunctions = new Label();
			this._lblSelectWeldRobot = new Label();
			this._lblSettings = new Label();
			this._lblTuning = new Label();

			//
			// Handle mainpanels controls 
			//
			MainPanel.Controls.Add(this._picBlocking);
			MainPanel.Controls.Add(this._picSettings);
			MainPanel.Controls.Add(this._picManualFunctions);
			MainPanel.Controls.Add(this._picTuning);
			MainPanel.Controls.Add(this._picSelectWeldRobot);
			MainPanel.Controls.Add(this._lblBlocking);
			MainPanel.Controls.Add(this._lblTuning);
			MainPanel.Controls.Add(this._lblSettings);
			MainPanel.Controls.Add(this._lblManualFunctions);
			MainPanel.Controls.Add(this._lblSelectWeldRobot);
			MainPanel.Controls.Add(this._picRobotWareArc);

			/* SET MAIN WINDOW SETTINGS */
			this.Text = _tpsRm.GetString("OPT560_COMMON_TXT_AW");
			this.BackColor = Color.White;
			this.ClientSize  = new Size(640, 390);
			this.Location = new Point(0, 0);
		}
		//========================= END initialize =======================

		//===============================================================================
		private void ArcDesktopLayout()
		{
			// Rebuilt on each call, so the button order here is the left-to-right order on screen.
			_picBoxArray = new ArrayList();
			_lblArray = new ArrayList();

			_picBoxArray.Add(_picTuning);
			_lblArray.Add(_lblTuning);
			_picBoxArray.Add(_picBlocking);
			_lblArray.Add(_lblBlocking);
			_picBoxArray.Add(_picManualFunctions);
			_lblArray.Add(_lblManualFunctions);
			_picBoxArray.Add(_picSettings);
			_lblArray.Add(_lblSettings);
					
			if (_mArc)
			{
				_picBoxArray.Add(_picSelectWeldRobot);
				_lblArray.Add(_lblSelectWeldRobot);
			}

			//Tuning button
			this._picTuningUp = this._tpsRm.GetImage("arcMainTuning96up.gif");
			this._picTuningDown = this._tpsRm.GetImage("arcMainTuning96down.gif");
			this._picTuningUpGrey = this._tpsRm.GetImage("arcMainTuningGrey96up.gif");

			// The button takes its size from the up image, and that width later drives the label
			// width and the x step.
			_picTuning.UpImage = _picTuningUp;
			_picTuning.DownImage = _picTuningDown;
			_picTuning.Size = _picTuningUp.Size;
			_picTuning.Text = "";
			_picTuning.Font = TpsFont.Font13b;
			_picTuning.BackColor = Color.White;
			_picTuning.Click +=new System.EventHandler(this.ArcDesktopClicked);

			_lblTuning.BackColor = Color.Transparent;
			_lblTuning.Font = TpsFont.Font13b;
			_lblTuning.ForeColor = Color.Black;
			// The fixed label positions set here are replaced by the loop at the end for every
			// label that is in _lblArray.
			_lblTuning.Location = new Point (38, 160);
			_lblTuning.Size = new Size(_picTuningUp.Size.Width, 50);
			_lblTuning.Text = _tpsRm.GetString("OPT560_AWDSK_TXT_PICTUNING");
			_lblTuning.TextAlign = ContentAlignment.TopCenter;

			//Blocking Button
			this._picBlockingUp = this._tpsRm.GetImage("arcMainBlocking96up.gif");
			this._picBlockingDown = this._tpsRm.GetImage("arcMainBlocking96down.gif");
			this._picBlockingUpGrey = this._tpsRm.GetImage("arcMainBlockingGrey96up.gif");

			_picBlocking.UpImage = _picBlockingUp;
			_picBlocking.DownImage = _picBlockingDown;
			_picBlocking.Size = _picBlockingUp.Size;
			_picBlocking.Text = "";
			_picBlocking.Font = TpsFont.Font13b;
			_picBlocking.BackColor = Color.White;
			_picBlocking.Click +=new System.EventHandler(this.ArcDesktopClicked);

			_lblBlocking.BackColor = Color.Transparent;
			_lblBlocking.Font = TpsFont.Font13b;
			_lblBlocking.ForeColor = Color.Black;
			_lblBlocking.Location = new Point (335, 160);
			_lblBlocking.Size = new Size(_picBlockingUp.Size.Width, 50);
			_lblBlocking.Text = _tpsRm.GetString("OPT560_AWDSK_TXT_PICBLOCKING");
			_lblBlocking.TextAlign = ContentAlignment.TopCenter;

			//Manual functions
			this._picManFuncUp = this._tpsRm.GetImage("arcMainManual96up.gif");
			this._picManFuncDown = this._tpsRm.GetImage("arcMainManual96down.gif");

			_picManualFunctions.UpImage = _picManFuncUp;
			_picManualFunctions.DownImage = _picManFuncDown;
			_picManualFunctions.Size = _picManFuncUp.Size;
			_picManualFunctions.Text = "";
			_picManualFunctions.Font = TpsFont.Font13b;
			_picManualFunctions.BackColor = Color.White;

			_picManualFunctions.Click +=new System.EventHandler(this.ArcDesktopClicked);

			_lblManualFunctions.BackColor = Color.Transparent;
			_lblManualFunctions.Font = TpsFont.Font13b;
			_lblManualFunctions.ForeColor = Color.Black;
			_lblManualFunctions.Location = new Point (500, 160);
			_lblManualFunctions.Size = new Size(_picManFuncUp.Size.Width, 50);
			_lblManualFunctions.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_MANFUNC");
			_lblManualFunctions.TextAlign = ContentAlignment.TopCenter;

			//Settings
			this._picSettingsUp = this._tpsRm.GetImage("arcMainSettings96up.gif");
			this._picSettingsDown = this._tpsRm.GetImage("arcMainSettings96down.gif");

			_picSettings.UpImage = _picSettingsUp;
			_picSettings.DownImage = _picSettingsDown;
			_picSettings.Size = _picSettingsUp.Size;
			_picSettings.Text = "";
			_picSettings.Font = TpsFont.Font13b;
			_picSettings.BackColor = Color.White;
			_picSettings.Click +=new System.EventHandler(this.ArcDesktopClicked);

			_lblSettings.BackColor = Color.Transparent;
			_lblSettings.Font = TpsFont.Font13b;
			_lblSettings.ForeColor = Color.Black;
			_lblSettings.Location = new Point(190, 160);
			_lblSettings.Size = new Size(_picSettingsUp.Width, 50);
			_lblSettings.Text = _tpsRm.GetString("OPT560_AWDSK_TXT_SETTINGS");
			_lblSettings.TextAlign = ContentAlignment.TopCenter;

			//Select welding robot
			this._picSelWeldRobotUp = this._tpsRm.GetImage("arcMainMultiRobot96up.gif");
			this._picSelWeldRobotDown = this._tpsRm.GetImage("arcMainMultiRobot96down.gif");

			_picSelectWeldRobot.UpImage = _picSelWeldRobotUp;
			_picSelectWeldRobot.DownImage = _picSelWeldRobotDown;
			_picSelectWeldRobot.Size = _picSelWeldRobotUp.Size;
			_picSelectWeldRobot.Text = "";
			_picSelectWeldRobot.Font = TpsFont.Font13b;
			_picSelectWeldRobot.BackColor = Color.White;
			_picSelectWeldRobot.Click +=new System.EventHandler(this.ArcDesktopClicked);

			_lblSelectWeldRobot.BackColor = Color.White;
			_lblSelectWeldRobot.Font = TpsFont.Font13b;
			_lblSelectWeldRobot.ForeColor = Color.Black;
			_lblSelectWeldRobot.Location = new Point (30, 300);
			_lblSelectWeldRobot.Size = new Size(_picSelWeldRobotUp.Width, 50);
			_lblSelectWeldRobot.Text = _tpsRm.GetString("OPT560_AWDSK_TXT_PICSELWELDROB");
			_lblSelectWeldRobot.TextAlign = ContentAlignment.TopCenter;
			

			//RobotWareArc logo
			_bmpRWArcDesktop = _tpsRm.GetImage("ArcDesktop.gif");
			_picRobotWareArc.Size = _bmpRWArcDesktop.Size;
			_picRobotWareArc.Location = new Point(180, 30);
			_picRobotWareArc.Image = _bmpRWArcDesktop;

			// Example with Width 640, four buttons and 96-pixel images: dx = 640 - 384 = 256,
			// _xSpacing = 256/5 = 51 (integer division), deltaX = round(17.85) = 18. Buttons sit
			// at x 51, 198, 345 and 492, y 120. Labels start 18 to the left, at y 220 and 132
			// wide. With five buttons, dx = 160 and _xSpacing = 26.
			int dx = base.Width -_iconWidth*_picBoxArray.Count;
			_xSpacing = dx/(_picBoxArray.Count+1);

			// Labels extend deltaX past each side of their button so longer texts fit centred
			// under it.
			int deltaX = Convert.ToInt32(0.35*_xSpacing);

			for(int i = 0; i <= _picBoxArray.Count-1; i++)
			{
				TpsCtrlPicButtonEx _pboxTemp =(TpsCtrlPicButtonEx)_picBoxArray[i];
				Label _labelTemp = (Label)_lblArray[i];
				_pboxTemp.Location = new Point(_xSpacing + i*(_xSpacing+_pboxTemp.Size.Width), _ySpacing);
				_labelTemp.Location = new Point(_pboxTemp.Location.X - deltaX, _pboxTemp.Location.Y+100);
				_labelTemp.Size = new Size(_pboxTemp.Width+2*deltaX, 50);
			}
		}

		/// <summary>
		/// Drops the references stored by Install.
		/// </summary>
		public void Uninstall()
		{
			_initData = null;
			_itafSite = null;
		}

		//===============================================================================

		public bool Install(object tafSite, object initData)
		{
			// The cast throws InvalidCastException if the site is not an ITafSite; otherwise
			// installation always reports success.
			_initData = initData;
			_itafSite = (ITafSite) tafSite;

			return true;
		}

		//===============================================================================
		private void _arcSystemData_WeldingRobotChanged(object sender, EventArgs e)
		{
			// Calls itself again through Invoke when raised off the window's thread, so
			// UpdateActiveMechUnit only runs on it.
			if(InvokeRequired) 
			{
				Invoke(new EventHandler(_arcSystemData_WeldingRobotChanged),new object[]{sender, e});
				return;
			}
			UpdateActiveMechUnit();	
		}

		private void _arcSystemData_TuningWindowHidden(object sender, EventArgs e)
		{
			// Reloads the robot name and block flags after the tuning window is hidden.
			PrintWeldingRobotName();
			CheckBlockingStatus();
		}
		//===============================================================================
		private void ArcDesktopClicked(object sender, EventArgs e)
		{
			try
			{
				// Each click creates a new dialog instance, replacing the field, and the close
				// handler disposes it. Any failure is shown in a message box whose format gets a
				// newline and the exception text as arguments 0 and 1. The finally block always
				// restores the cursor and collapses the drop-down.
				Cursor.Current =  Cursors.WaitCursor;

				if(sender == this._picTuning)	//TUNING
				{
					_arcViewTuning = new ArcViewTuning(_controller, false);
					_arcViewTuning.Closed += new EventHandler (ArcDialogClosed);
					_arcViewTuning.ShowMe(this);
					_activeView = _arcViewTuning;
				}
				else if(sender == this._picBlocking)
				{
					this._arcManFuncBlocking = new ArcManualFunctionsBlocking();
					this._arcManFuncBlocking.Closed += new EventHandler (ArcDialogClosed);
					this._arcManFuncBlocking.ShowMe(this);
					_activeView = _arcManFuncBlocking;
				}
				else if(sender == this._picManualFunctions)
				{
					this._arcViewManualFunctions = new ArcViewManualFunctions(_controller);
					// The manual functions view needs Init before it is shown.
					this._arcViewManualFunctions.Init();
					this._arcViewManualFunctions.Closed += new EventHandler (ArcDialogClosed);
					this._arcViewManualFunctions.ShowMe(this);
					 _activeView = _arcViewManualFunctions;
				}
				else if(sender == this._picSettings)
				{	
					this._arcViewSettings = new ArcViewSettings(this._controller);
					this._arcViewSettings.Closed += new EventHandler (ArcDialogClosed);
					this._arcViewSettings.ShowMe(this);
					_activeView = _arcViewSettings;
				}
				else if(sender == this._picSelectWeldRobot)
				{
					this._arcViewSelectMechUnit = new ArcViewSelectMechUnit();
					// This dialog uses its own close handler, because closing it must also refresh
					// the active task.
					this._arcViewSelectMechUnit.Closed += new EventHandler (ArcViewSelectMechUnit_Closed);
					this._arcViewSelectMechUnit.ShowMe(this);
					_activeView = _arcViewSelectMechUnit;
				}
			}
			catch(System.Exception ex)
			{
				GTPUMessageBox.Show(null, null, string.Format(_tpsRm.GetString("OPT560_AWDSK_TXT_ERROPENVIEW"), "\n", ex.Message),
					_tpsRm.GetString("OPT560_COMMON_TXT_ERROR"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
			}
			finally
			{
				Cursor.Current =  Cursors.Default;
				DropDownExpanded = false;
			}
		}

		private void ArcDialogClosed(object sender, EventArgs e)
		{
			// Disposes whichever dialog raised Closed. The field that created it still refers to
			// the disposed instance until the next click replaces it.
			if(sender != null)
			{
				((GTPUMasterDialog) sender).Dispose();
				sender = null;
			}
			this._activeView = null;
			// Block flags are reloaded after every dialog closes, matching any change made in it.
			CheckBlockingStatus();
		}

		private void ArcViewSelectMechUnit_Closed(object sender, EventArgs e)
		{
			if(sender != null)
			{
				((GTPUMasterDialog) sender).Dispose();
				sender = null;
			}
			this._activeView = null;
			// Refreshes the active task, robot name and block flags for the newly selected robot.
			UpdateActiveMechUnit();	
		}
		
		//===============================================================================
		private void UpdateActiveMechUnit()
		{
			// The active task is refreshed first, then the name and flags are read for it.
			this._arcViewExecuting.UpdateActiveTask();
			this.PrintWeldingRobotName();	// Print the name of the robot that currently is selected in the MRS ARC tuning dialog.
			this.CheckBlockingStatus();
		}
		#endregion // Private Members

		#region ITacActivation Members
		void ITacActivation.Activate()
		{
			// Activation goes to the open dialog only if it implements ITacActivation; with no
			// dialog open, nothing happens.
			ITacActivation tacActivation = _activeView as ITacActivation;
			if(tacActivation != null)
			{
				tacActivation.Activate();
			}
		}

		/// <summary>
		/// Deactivation needs no work here.
		/// </summary>
		void ITacActivation.Deactivate()
		{
		}
		#endregion
	}
}
