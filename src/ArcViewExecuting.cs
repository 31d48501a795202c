/*
 * A tuning form that appears while the active RAPID task is running and lets the user adjust weld
 * and weave data only while the arc process signal is on. The constructor reads resources, RAPID
 * data and three digital signals, builds the information panel and splash overlay, and then
 * attaches event handlers. The signal handlers run on the controller's event thread. They update
 * _welding and _blockTuning, call every ITune handle under _lockPluginOperation, and post the
 * screen updates to the UI thread with BeginInvoke. Execution state changes of the active task
 * show or hide the form. Changing the welding robot swaps the active task and re-attaches the
 * new-arc-data handler.
 */
namespace DRAVEVIO.Robotics.Processes.Arc {
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;

	using DRAVEVIO.Robotics;
	using DRAVEVIO.Robotics.Controllers;
	using DRAVEVIO.Robotics.Controllers.RapidDomain;
	using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
	using DRAVEVIO.Robotics.Dcl;
	using DRAVEVIO.Robotics.Tps;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;
	using DRAVEVIO.Robotics.Processes;

    /// <summary>
    /// Tuning view shown while the arc welding program is executing.
    /// </summary>
	public class ArcViewExecuting : ArcViewTuning {
		#region Member declarations
		/// <summary>
		/// Written on the signal event thread and read on the UI thread by the tab and command bar
		/// handlers. Being volatile makes each read see the latest write without a lock.
		/// </summary>
		private volatile bool _welding;
		/// <summary>
		/// Set once ShowOrHideTuning has positioned and sized the form for the current run. It is
		/// cleared whenever execution leaves Running, so the next Running state calls
		/// ExecutionStart again.
		/// </summary>
		private bool _arcViewExecutingActive;
		/// <summary>
		/// When false, the change-robot button is blanked and disabled, and PrintWeldingRobotName
		/// leaves the header untouched.
		/// </summary>
		private bool _mArc;
		/// <summary>
		/// Each _subscribing2 flag is checked by its Subscribe and Unsubscribe pair. This attaches
		/// each handler at most once and detaches it only if it was attached.
		/// </summary>
		private bool _subscribing2ExecStateChange;
		/// <summary>
		/// Read from the controller configuration in CheckMeasurementValues and passed on to the
		/// measurement dialog.
		/// </summary>
		private bool _aiCurrDefined;
		private bool _aiVoltDefined;
		private bool _subscribing2NewArcData;
		private bool _subscribing2WeldProcess;
		private bool _subscribing2Prefetch;
		/// <summary>
		/// Set by SelectedMechUnitChanged so that the next soAwNewArcData change counts as a new
		/// weld segment even if the signal did not go to one. It is cleared once used.
		/// </summary>
		private bool _newWeldingRobotSelected;
		/// <summary>
		/// Name shown in _lblDataVal, taken from WeldTuningName or WeaveTuningName depending on the
		/// selected tab.
		/// </summary>
		private string _dataName;
		/// <summary>
		/// Held only while the select dialog is open, then disposed by its Closed handler or by
		/// Dispose.
		/// </summary>
		private ArcViewSelectMechUnit _arcViewSelectMechUnit;
		private bool _measEnabled;

		/// <summary>
		/// RAPID variable with the name of the weld data being tuned; read each time the data label
		/// is refreshed.
		/// </summary>
		private RapidData _rdWeldName;
		private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM;

		private ArcDclWrapper _arcDclWrapper;
		private ArcSystemData _arcSystemData;

		private DRAVEVIO.Robotics.Controllers.RapidDomain.Rapid _rapid;
		private Controller _controller;
		/// <summary>
		/// Replaced by UpdateActiveTask. Its ExecutionStateChanged event decides whether this form
		/// is visible.
		/// </summary>
		private Task _activeTask;

		private IOSystem _ioSystem;
		/// <summary>
		/// Its value one or zero switches tuning on or off for all handles.
		/// </summary>
		private DigitalSignal _soArcProcActive;
		/// <summary>
		/// Its change marks a new weld segment while the arc process is active.
		/// </summary>
		private DigitalSignal _soAwNewArcData;
		/// <summary>
		/// Its rising to one while the arc process is active sets _blockTuning.
		/// </summary>
		private DigitalSignal _soAwBlockTuning;

		private RapidData _rdWeaveName;

		private Label _lblRunning;
		private Label _lblBlocked;
		private Label _lblData;
		private Label _lblRunningVal;
		private Label _lblBlockedVal;
		private Label _lblDataVal;

		private Panel _panelInformation;
		private Pen _pen;
		private SolidBrush _brush;
		
		/// <summary>
		/// Offsets the information panel downward: its top is 40 + 28 = 68.
		/// </summary>
		private int _titleHeight = 28;
		
		/// <summary>
		/// The splash label, yellow panel and black border together form an overlay that covers the
		/// tuning lists when no tuning is possible.
		/// </summary>
		private Label _lblSplash;
		private Panel _pnlBlackBgBorder;
		private Panel _pnlYellowSplash;
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// Initializes the form.
		/// </summary>
		/// <param name="controller">The controller</param>
		public ArcViewExecuting( Controller controller, bool mArc )
			:
			base( controller, true ) {
			// Texts are read from the strings resource inside the separately loaded text assembly.
			_tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager(
					"DRAVEVIO.Robotics.Processes.Arc.Resources.strings", DRAVEVIO.Robotics.Taf.Base.TafAssembly.Load( "FlexPendantArcTexts.dll" ) );
			_arcDclWrapper = new ArcDclWrapper();
			_arcSystemData = new ArcSystemData();
			_controller = controller;
			_ioSystem = _controller.IOSystem;
			_rapid = _controller.Rapid;
			_mArc = mArc;
			// Each path is a one-element array naming the RAPID variable.
			_rdWeldName = _rapid.GetRapidData( new string[] {"WeldTuningName"} );
			_rdWeaveName = _rapid.GetRapidData( new string[] {"WeaveTuningName"} );
			_soArcProcActive = (DigitalSignal)_ioSystem.GetSignal( "soArcProcActive" );
			_soAwNewArcData = (DigitalSignal)_ioSystem.GetSignal( "soAwNewArcData" );
			_soAwBlockTuning = (DigitalSignal)_ioSystem.GetSignal( "soAwBlockTuning" );

			// CreateInformationPanel must run before AdjustInheritedAppearance, which moves the
			// labels it creates. It must also run before UpdateActiveTask, whose subscription can
			// call ShowOrHideTuning and then GetBlockedStatus, which writes _lblBlockedVal.
			CreateInformationPanel();
			AdjustInheritedAppearance();
			CheckMeasurementValues();
			UpdateActiveTask();
			SetupControllerSubscriptions();
			SubscribeToWeldProcessSignal();
			SubscribeToNewArcData();
			SubscribeToPrefetch();
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Handlers are detached before the signals and task are disposed and set to null, because
		/// the Unsubscribe methods read those fields. Detaching from the static ArcSystemData
		/// events also stops them from keeping this form referenced.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if ( !IsDisposed ) {
					if ( disposing ) {
						UnsubscribeToWeldProcessSignal();
						UnsubscribeToNewArcData();
						UnsubscribeToPrefetch();
						Unsubscribe2ExecutionStateChange();
						// A new delegate for the same target and method compares equal, so this
						// removes the handler added in SetupControllerSubscriptions.
						ArcSystemData.WeldingSystemChanged -= new EventHandler( ArcSystemData_WeldingSystemChanged );
						ArcSystemData.WeldingRobotChanged -= new EventHandler( ArcSystemData_WeldingRobotChanged );

						if ( _activeTask != null ) {
							_activeTask.Dispose();
							_activeTask = null;
						}
						if ( _soArcProcActive != null ) {
							_soArcProcActive.Dispose();
							_soArcProcActive = null;
						}
						if ( _soAwBlockTuning != null ) {
							_soAwBlockTuning.Dispose();
							_soAwBlockTuning = null;
						}
						if ( _soAwNewArcData != null ) {
							_soAwNewArcData.Dispose();
							_soAwNewArcData = null;
						}
						if ( _rdWeldName != null ) {
							_rdWeldName.Dispose();
							_rdWeldName = null;
						}
						if ( _rdWeaveName != null ) {
							_rdWeaveName.Dispose();
							_rdWeaveName = null;
						}
						if ( _arcViewSelectMechUnit != null ) {
							_arcViewSelectMechUnit.Dispose();
							_arcViewSelectMechUnit= null;
						}
						if ( _arcSystemData != null ) {
							_arcSystemData.Dispose();
							_arcSystemData = null;
						}
						if ( _arcDclWrapper != null ) {
							_arcDclWrapper.Dispose();
							_arcDclWrapper = null;
						}
						if ( _lblSplash != null ) {
							_lblSplash.Dispose();
							_lblSplash = null;
						}
						if ( _pnlBlackBgBorder != null ) {
							_pnlBlackBgBorder.Dispose();
							_pnlBlackBgBorder = null;
						}
						if ( _pnlYellowSplash != null ) {
							_pnlYellowSplash.Dispose();
							_pnlYellowSplash = null;
						}
						if ( _pen != null ) {
							_pen.Dispose();
							_pen = null;
						}
						if ( _brush != null ) {
							_brush.Dispose();
							_brush = null;
						}
					}
				}
				// The base is disposed whether or not this instance was already disposed.
				base.Dispose( disposing );
			}
			catch ( Exception e ) {
				// Failures during disposal are traced and not rethrown.
				ExceptionHelp.TraceHandledSystemExceptions(this, MethodInfo.GetCurrentMethod().Name, e );
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Tab 0 is weld data and tab 1 is weave data; any other index leaves the caption
		/// unchanged. The data name is refreshed only while welding.
		/// </summary>
		protected override void OnTabSelectedIndexChanged( object sender, EventArgs e ) {
			try {
				switch ( _tabView.SelectedIndex ) {
					case 0:
					_lblData.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_WELDDATA" );
					break;
					case 1:
					_lblData.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_WEAVEDATA" );
					break;
				}
				if ( _welding ) {
					UpdateActiveTuningDataLabel();
				}
			}
			catch ( GeneralException ) {
			}
		}

		/// <summary>
		/// A change of welding robot or welding system rebuilds the masking rules the same way.
		/// </summary>
		private void ArcSystemData_WeldingRobotChanged( object sender, EventArgs e ) {
			UpdateMaskingRules();
		}

		private void ArcSystemData_WeldingSystemChanged( object sender, EventArgs e ) {
			UpdateMaskingRules();
		}

		/// <summary>
		/// Runs on the signal event thread. One starts every tuning handle and zero stops them and
		/// blocks tuning. Any other value leaves _welding unchanged and only posts a screen update.
		/// </summary>
		private void _soArcProcActive_Changed( object sender, SignalChangedEventArgs e ) {
			try {
				SignalState state = e.NewSignalState;
				if ( state.Value == (float)Signal.SigVal.One ) {
					_welding = true;
					// Start tuning
					lock ( _lockPluginOperation ) {
						foreach ( ITune tuneData in _allTuningHandles ) {
							tuneData.Start();
						}
					}

				}
				if ( state.Value == (float)Signal.SigVal.Zero ) {
					_welding = false;
					// Tuning stays blocked until soAwNewArcData fires while the arc process is
					// active.
					_blockTuning = true;
					// Stop tuning
					lock ( _lockPluginOperation ) {
						foreach ( ITune tuneData in _allTuningHandles ) {
							tuneData.Stop();
						}
					}
				}
				if ( !_welding ) {
					// BeginInvoke queues the screen update without waiting, so the signal thread
					// is not held by the UI.
					BeginInvoke( new EventHandler( UpdateNonArcExec ), new object[] {sender, EventArgs.Empty} );
				}
				else {
					BeginInvoke( new EventHandler( UpdateGUIComponents ), new object[] {sender, e} );
				}
			}
			catch ( GeneralException ) {
			}
		}

		/// <summary>
		/// Acts only while soArcProcActive reads one. For example, after a robot change a
		/// transition of soAwNewArcData from one to zero still triggers NewWeldSegment, because
		/// _newWeldingRobotSelected is true. It then clears both the flag and _blockTuning.
		/// </summary>
		private void _soAwNewArcData_Changed( object sender, SignalChangedEventArgs e ) {
			try {
				int s = _soArcProcActive.Get();
				bool newValue = false;
				if ( s == (int)Signal.SigVal.One ) {
					if ( e.NewSignalState.Value == (float)Signal.SigVal.One || _newWeldingRobotSelected == true ) {
						newValue = true;
						_blockTuning = false;
						_newWeldingRobotSelected = false;
						try {
							lock ( _lockPluginOperation ) {
								foreach ( ITune tuneData in _allTuningHandles ) {
									// Exceptions from the handles are swallowed so that the screen
									// refresh below still happens.
									tuneData.NewWeldSegment();
								}
							}
						}
						catch ( Exception ) {
						}
					}
				}
				if ( newValue ) {
					BeginInvoke( new EventHandler( UpdateGUIComponents ), new object[] {sender, e} );
				}
			}
			catch ( GeneralException ) {
			}
		}

		/// <summary>
		/// This handler only ever sets _blockTuning. Clearing it is left to the new-arc-data
		/// handler.
		/// </summary>
		private void soAwBlockTuning_SignalChanged( object sender, SignalChangedEventArgs e ) {
			try {
				int s = _soArcProcActive.Get();
				if ( s == (int)Signal.SigVal.One ) {
					if ( e.NewSignalState.Value == (float)Signal.SigVal.One ) {
						_blockTuning = true;
					}
				}
			}
			catch ( GeneralException ) {
			}
		}
		
		/// <summary>
		/// Runs on the UI thread after welding starts or new arc data arrives. It hides the splash,
		/// drops the list selections, refills both lists and then updates the data name.
		/// </summary>
		private void UpdateGUIComponents( object sender, EventArgs e ) {
			try {
				_pnlBlackBgBorder.Visible = false;
				_weldDataListView.SelectedIndex = -1;
				_weaveDataListView.SelectedIndex = -1;
				_weldDataListView.Invalidate();
				_weaveDataListView.Invalidate();
				_lblDataVal.ForeColor = Color.Black;
				_weldDataListView.Enabled = true;
				_weaveDataListView.Enabled = true;
				TuneData();
				UpdateActiveTuningDataLabel();
			}
			catch ( GeneralException ) {
			}
		}

		/// <summary>
		/// The counterpart of UpdateGUIComponents. It empties the value columns, disables both
		/// lists, shows the no-tune-data splash and raises it above the lists.
		/// </summary>
		private void UpdateNonArcExec( object sender, EventArgs e ) {
			ClearTuningValues( ITune.TuningDomain.WeldTuning );
			ClearTuningValues( ITune.TuningDomain.WeaveTuning );
			UpdateCmdbarEnabledStates();
			_weldDataListView.Enabled = false;
			_weaveDataListView.Enabled = false;
			_weldDataListView.Invalidate();
			_weaveDataListView.Invalidate();
			_lblDataVal.Text = string.Empty;
			UpdateSplashText( false );
			_pnlBlackBgBorder.Visible = true;
			_pnlBlackBgBorder.BringToFront();
		}
		
		/// <summary>
		/// Does nothing unless welding. On the weave tab, a name equal to two quote characters, or
		/// weaving being blocked, clears the weave values and covers them with the splash.
		/// </summary>
		private void UpdateActiveTuningDataLabel() {
			try {
				if ( _welding ) {
					_pnlBlackBgBorder.Visible = false;
					_pnlBlackBgBorder.Hide();
					_weaveDataListView.Enabled = true;
					UpdateCmdbarEnabledStates();
					switch ( _tabView.SelectedIndex ) {
						case 0:
						_dataName = _rdWeldName.Value.ToString();
						break;
						case 1:
						_dataName = _rdWeaveName.Value.ToString();
						if ( _dataName.Equals( "\"\"" ) || _arcSystemData.GetBlockWeaving() ) {
							UpdateSplashText( false );
							ClearTuningValues( ITune.TuningDomain.WeaveTuning );
							_weaveDataListView.Enabled = false;
							_pnlBlackBgBorder.Visible = true;
							_pnlBlackBgBorder.BringToFront();
						}
						break;
					}
					// If the tab index is neither 0 nor 1, _dataName keeps its previous value and
					// that value is shown.
					_lblDataVal.Text = _dataName;
				}
			}
			catch ( GeneralException ) {
			}
		}

		private void SetupControllerSubscriptions() {
			try {
				// These are static events, so Dispose must remove the handlers again.
				ArcSystemData.WeldingSystemChanged += new EventHandler( ArcSystemData_WeldingSystemChanged );
				ArcSystemData.WeldingRobotChanged += new EventHandler( ArcSystemData_WeldingRobotChanged );
			}
			catch ( GeneralException ) {
			}
		}
		#endregion

		#region Form methods

		/// <summary>
		/// Adjusts the form appearance on inheritance.
		/// </summary>
		private void AdjustInheritedAppearance() {
			// The tuning panels are taken off their tab pages so that the information panel and
			// lists of this form take their place.
			_tpsTabPageWeldTuning.Controls.Remove( pnlWeldTuning );			// Removes from parent
			_tpsTabPageWeaveTuning.Controls.Remove( pnlWeaveTuning );									// Removes from parent
			
			this.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_CAPTION" );
			
			if ( !_mArc ) {
				cmdBarItemChangeRobot.Text = "";
				cmdBarItemChangeRobot.Enabled = false;
			}
			else {
				cmdBarItemChangeRobot.Enabled = true;
				cmdBarItemChangeRobot.Text = _tpsRM.GetString( "OPT560_MAW_TXT_CHANGEROB" );
			}
			
			// The count is read under the lock and the layout is changed outside it. With more
			// than one tuning handle, the lists move to y 103 at height 180 and the panel shrinks
			// from 120 to 95. Each label moves up 20, for example running from 30 to 10 and data
			// from 90 to 70.
			int count = 0;
			lock ( _lockPluginOperation ) {
				count = _allTuningHandles.Count;
			}
			if ( count > 1 ) {
				_weldDataListView.Location = new Point( 0, 103 );
				_weldDataListView.Size = new Size( 639, 180 );
				_weldDataListView.BringToFront();
				_weaveDataListView.Location = new Point( 0, 103 );
				_weaveDataListView.Size = new Size( 639, 180 );
				_weaveDataListView.BringToFront();
				_panelInformation.Size = new Size( 630,95 );
				
				_lblRunning.Location = new Point( _lblRunning.Location.X, _lblRunning.Location.Y-20 );
				_lblRunningVal.Location = new Point( _lblRunningVal.Location.X, _lblRunningVal.Location.Y-20 );
				_lblBlocked.Location = new Point( _lblBlocked.Location.X, _lblBlocked.Location.Y-20 );
				_lblBlockedVal.Location = new Point( _lblBlockedVal.Location.X, _lblBlockedVal.Location.Y-20 );
				_lblData.Location = new Point( _lblData.Location.X, _lblData.Location.Y-20 );
				_lblDataVal.Location = new Point( _lblDataVal.Location.X, _lblDataVal.Location.Y-20 );
				
			}
		}

		/// <summary>
		/// CheckMeasurementValues
		/// Check if AiWeldCurrDef and/or AiWeldVoltDef is defined so measurement value buttons can be enabled.
		/// </summary>
		private void CheckMeasurementValues() {
			// Convert.ToBoolean accepts only "True" or "False" in any case. Any other text throws
			// FormatException, which the last catch turns into a disabled button.
			string awData = "";
			try {
				awData = _arcDclWrapper.ReadAwData( new string[] {"AiWeldCurrDef"} );
				_aiCurrDefined = Convert.ToBoolean( awData );			// aiCurrDefined
				awData = _arcDclWrapper.ReadAwData( new string[] {"AiWeldVoltDef"} );
				_aiVoltDefined = Convert.ToBoolean( awData );			// aiVoltDefined
				
				// Both branches set the same caption; only the enabled state differs.
				if ( _aiCurrDefined || _aiVoltDefined ) {
					cmdBarItemMeas.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_MEASVALUES" );
					_measEnabled = true;
				}
				else {
					cmdBarItemMeas.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_MEASVALUES" );
					_measEnabled = false;
				}
				cmdBarItemMeas.Enabled = _measEnabled;
			}
			catch ( GeneralException ) {
				cmdBarItemMeas.Enabled = false;
			}
			catch ( Exception ) {
				cmdBarItemMeas.Enabled = false;
			}
		}

		/// <summary>
		/// Callback for Compact Dialog button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void cmdBarItemDecrease_Pressed(object sender, EventArgs e) {
			// Decrease, increase and revert are ignored unless the arc process is active.
			if ( _welding ) {
				base.cmdBarItemDecrease_Pressed(sender, e);
			}
		}

		/// <summary>
		/// Callback for Compact Dialog button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void cmdBarItemIncrease_Pressed(object sender, EventArgs e) {
			if ( _welding ) {
				base.cmdBarItemIncrease_Pressed( sender, e );
			}
		}

		/// <summary>
		/// Callback for Compact Dialog button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void cmdBarItemRevert_Pressed(object sender, EventArgs e) {
			
			if ( _welding ) {
				base.cmdBarItemRevert_Pressed( sender, e );
			}
		}

		/// <summary>
		/// Callback for the measurement values button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void cmdBarItemUpdOrg_Pressed(object sender, EventArgs e) {
			// A new measurement dialog is created for each press and told which analog inputs
			// exist.
			ArcMeasurementValues arcMeasure = new ArcMeasurementValues( _controller, _aiVoltDefined, _aiCurrDefined );
			arcMeasure.ShowMe( this );
		}

		/// <summary>
		/// Callback for Select Mechanical Unit button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void cmdBarItemOK_Pressed(object sender, EventArgs e) {
			// The OK button opens the mechanical unit selector; its result is handled in
			// ArcViewSelectMechUnit_Closed.
			_arcViewSelectMechUnit = new ArcViewSelectMechUnit();

			_arcViewSelectMechUnit.HideBlockingIndicator = true;
			_arcViewSelectMechUnit.Closed += new EventHandler( ArcViewSelectMechUnit_Closed );
			_arcViewSelectMechUnit.ShowMe( this );
		}
		
		/// <summary>
		/// The flag is set first so that the next arc data change forces a new segment. The
		/// new-arc-data handler is detached while the active task is replaced, then attached again.
		/// Finally the blocked status and the robot name are refreshed.
		/// </summary>
		private void SelectedMechUnitChanged() {
			try {
				_newWeldingRobotSelected = true;
				UpdateNonArcExec( null, EventArgs.Empty );
				UnsubscribeToNewArcData();
				UpdateActiveTask();
				SubscribeToNewArcData();
				ExecutionStart();
			}
			catch ( GeneralException ) {
			}
		}

		public override void WeldingRobotChangedByDropDown() {
			SelectedMechUnitChanged();
		}

		/// <summary>
		/// The dialog is disposed whatever its result, and the robot change is applied only on OK.
		/// </summary>
		private void ArcViewSelectMechUnit_Closed( object sender, EventArgs e ) {
			try {
				if ( _arcViewSelectMechUnit != null && _arcViewSelectMechUnit.DialogResult == DialogResult.OK ) {
					SelectedMechUnitChanged();
				}
				if ( _arcViewSelectMechUnit != null ) {
					_arcViewSelectMechUnit.Dispose();
					_arcViewSelectMechUnit= null;
				}
			}
			catch ( GeneralException ) {
			}
		}

		/// <summary>
		/// Create the information panel
		/// </summary>
		private void CreateInformationPanel() {
			// Builds the splash overlay and the information panel. The black panel, 640 by 129 at
			// y 118, holds a yellow panel of 636 by 125 at (2, 2), leaving a 2-pixel border on
			// every side.
			_pen = new Pen( Color.Black );
			_brush = new SolidBrush( Color.Black );

			_lblSplash = new System.Windows.Forms.Label();
			_lblSplash.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font15b;
			_lblSplash.Location = new System.Drawing.Point(2, 50);
			_lblSplash.Size = new System.Drawing.Size(636, 30);
			_lblSplash.Visible = true;
			_lblSplash.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			_lblSplash.ForeColor = System.Drawing.Color.Black;
			_lblSplash.BackColor = System.Drawing.Color.Yellow;
			
			_pnlYellowSplash = new System.Windows.Forms.Panel();
			_pnlYellowSplash.Location = new System.Drawing.Point(2, 2);
			_pnlYellowSplash.Size = new System.Drawing.Size(636, 125);
			_pnlYellowSplash.BackColor = System.Drawing.Color.Yellow;
			_pnlYellowSplash.Visible = true;
			_pnlYellowSplash.Controls.Add( _lblSplash );
			
			_pnlBlackBgBorder = new System.Windows.Forms.Panel();
			_pnlBlackBgBorder.Location = new System.Drawing.Point(0, 118);
			_pnlBlackBgBorder.Size = new System.Drawing.Size(640, 129);
			_pnlBlackBgBorder.BackColor = System.Drawing.Color.Black;
			_pnlBlackBgBorder.Visible = true;
			_pnlBlackBgBorder.Controls.Add( _pnlYellowSplash );
			// The splash is added before the information panel, which is then brought to the
			// front.
			this.Controls.Add( _pnlBlackBgBorder );
			
			_panelInformation = new Panel();
			_panelInformation.Location = new Point( 0, 40+_titleHeight );
			_panelInformation.Size = new Size( 630,120 );
			_panelInformation.BackColor = Color.White;
			
			_lblRunning = new Label();
			_lblRunning.Location = new Point( 150,30 );
			_lblRunning.Size = new Size( 180,25 );
			_lblRunning.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			_lblRunning.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_RUNMODE" );
			_lblRunning.TextAlign = ContentAlignment.TopLeft;
			_lblBlocked = new Label();
			_lblBlocked.Location = new Point( 150,60 );
			_lblBlocked.Size = new Size( 180,25 );
			_lblBlocked.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			_lblBlocked.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_BLOCKED" );
			_lblBlocked.TextAlign = ContentAlignment.TopLeft;
			_lblData = new Label();
			_lblData.Location = new Point( 150,90 );
			_lblData.Size = new Size( 180,25 );
			_lblData.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			// The initial caption follows the tab selected at construction; other indices leave it
			// empty.
			if ( _tabView.SelectedIndex == 0 ) {
				_lblData.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_WELDDATA" );
			}
			else if ( _tabView.SelectedIndex == 1 ) {
				_lblData.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_WEAVEDATA" );
			}
			_lblData.TextAlign = ContentAlignment.TopLeft;
			
			_lblRunningVal = new Label();
			_lblRunningVal.Location = new Point( 330,30 );
			_lblRunningVal.Size = new Size( 350,25 );
			_lblRunningVal.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			_lblBlockedVal = new Label();
			_lblBlockedVal.Location = new Point( 330,60 );
			_lblBlockedVal.Size = new Size( 350,25 );
			_lblBlockedVal.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			// GetBlockedStatus catches only GeneralException, so other failures are swallowed here
			// and the label stays blank.
			try {
				_lblBlockedVal.Text = GetBlockedStatus();
			}
			catch ( Exception ) {
			}
			_lblDataVal = new Label();
			_lblDataVal.Location = new Point( 330,90 );
			_lblDataVal.Size = new Size( 350,25 );
			_lblDataVal.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
			_lblDataVal.Text = "";
			
			_panelInformation.Controls.Add( _lblRunning );
			_panelInformation.Controls.Add( _lblBlocked );
			_panelInformation.Controls.Add( _lblData );
			
			_panelInformation.Controls.Add( _lblRunningVal );
			_panelInformation.Controls.Add( _lblBlockedVal );
			_panelInformation.Controls.Add( _lblDataVal );
			this.Controls.Add( _panelInformation );
			_panelInformation.BringToFront();
		}

		/// <summary>
		/// Prints the welding robot name in window header field.
		/// </summary>
		private void PrintWeldingRobotName() {
			// Without _mArc the header is left as it is. A GeneralException shows "N/A" instead.
			try {
				if ( _mArc ) {
					WeldingRobot = _arcSystemData.ActiveWeldRobotName;
				}
			}
			catch ( GeneralException ) {
				WeldingRobot = "N/A";
			}
		}

		/// <summary>
		/// GetBlockedStatus
		/// sets the blocked label with the status of blocked
		/// </summary>
		private string GetBlockedStatus() {
			// In Auto mode with Autoinhib_on false, every block flag is cleared and the text stays
			// empty. Otherwise each blocked function adds its text followed by five spaces, and
			// block-all replaces all of it. For example, welding and tracking blocked give the
			// welding text, five spaces, then the tracking text. If block-all is also set, only
			// the block-all text remains.
			string s = "";
			try {
				if ( _controller.OperatingMode == ControllerOperatingMode.Auto && !_arcSystemData.Autoinhib_on ) {
					BlockWelding = false;
					BlockWeaving = false;
					BlockTracking = false;
					BlockAll = false;
				}
				else {
					bool status = _arcSystemData.GetBlockWelding();
					if ( status ) {
						s = s + _tpsRM.GetString( "OPT560_AWEXE_TXT_WELDING" ) + "     ";
						BlockWelding = true;
					}
					else {
						BlockWelding = false;
					}
					
					status = _arcSystemData.GetBlockWeaving();
					if ( status ) {
						s = s + _tpsRM.GetString( "OPT560_AWEXE_TXT_WEAVING" ) + "     ";
						BlockWeaving = true;
					}
					else {
						BlockWeaving = false;
					}
					
					status = _arcSystemData.GetBlockTracking();
					if ( status ) {
						s = s + _tpsRM.GetString( "OPT560_AWEXE_TXT_TRACKING" );
						BlockTracking = true;
					}
					else {
						BlockTracking = false;
					}
					
					status = _arcSystemData.GetBlockAll();
					if ( status ) {
						s = _tpsRM.GetString( "OPT560_AWEXE_TXT_BLOCKALL" );
						BlockAll = true;
					}
					else {
						BlockAll = false;
					}
				}
				// The label is written here as well as returned. On a GeneralException the partial
				// text built so far is returned and the label is left unchanged.
				_lblBlockedVal.Text = s;
				return s;
			}
			catch ( GeneralException ) {
				return s;
			}
		}

		/// <summary>
		/// Clears all tuning values for the given tuning domain in the data lists.
		/// </summary>
		/// <param name="domain">Tune.TuningDomain</param>
		private void ClearTuningValues( ITune.TuningDomain domain ) {
			// Columns 1 to 4 are emptied and column 0 is kept. An item with fewer than five
			// subitems throws, which is passed to ExceptionHelp.
			try {
				if ( domain == ITune.TuningDomain.WeldTuning ) {
					foreach ( DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem lvi in _weldDataListView.Items ) {
						for ( int i = 1; i <= 4; i++ ) {
							lvi.SubItems[i].Text = string.Empty;
						}
					}
				}
				
				if ( domain == ITune.TuningDomain.WeaveTuning ) {
					foreach ( DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem lvi in _weaveDataListView.Items ) {
						for ( int i = 1; i <= 4; i++ ) {
							lvi.SubItems[i].Text = string.Empty;
						}
					}
				}
			} catch ( Exception e ) {
				ExceptionHelp.HandleException(this, MethodInfo.GetCurrentMethod().Name, e );
			}
		}
		
		private void RefreshSplashText( object sender, FlagEventArgs e ) {
			// Calls from other threads are posted back to the UI thread, because _lblSplash may only
			// be changed there.
			if ( InvokeRequired ) {
				BeginInvoke( new EventHandler<FlagEventArgs>( RefreshSplashText ), new object[] {sender, e} );
				return;
			}

			UpdateSplashText( e.Value );
		}

		/// <summary>
		/// True shows the new system configuration text while masking rules are rebuilt; false
		/// shows the no-tune-data text.
		/// </summary>
		private void UpdateSplashText( bool onUpdatingMaskingRules ) {
			if ( onUpdatingMaskingRules ) {
				_lblSplash.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_NEWSYSTEMCFG" );
				return;
			}
			_lblSplash.Text = _tpsRM.GetString( "OPT560_AWEXE_TXT_NOTUNEDATA" );
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Fills the weld list first, then the weave list.
		/// </summary>
		public void TuneData() {
			FillListViewWithWeldData();
			FillListViewWithWeaveData();
		}
		
		public void ExecutionStart() {
			GetBlockedStatus();
			PrintWeldingRobotName();
		}

		/// <summary>
		/// Detaches from the old task before disposing it. Subscribing to the new task also applies
		/// its current execution state at once.
		/// </summary>
		public void UpdateActiveTask() {
			Unsubscribe2ExecutionStateChange();
			if ( _activeTask != null ) {
				_activeTask.Dispose();
				_activeTask = null;
			}
			_activeTask = _arcSystemData.GetActiveTask();
			Subscribe2ExecutionStateChange();
		}
		#endregion

		#region ExecutionChange Event Handling

		/// <summary>
		/// Evaluated each time execution state changed on active task
		/// </summary>
		/// <param name="sender">System.Object</param>
		/// <param name="e">ExecutionStateChangedEventArgs</param>
		private void _rapid_ExecutionChange(object sender, ExecutionStateChangedEventArgs e) {
			DisplayArcViewExecuting(sender, e);
		}

		#endregion

		#region Controller Subscriptions

		/// <summary>
		/// Subscribes to execution status changes.
		/// </summary>
		private void Subscribe2ExecutionStateChange() {
			// The current state is applied even when the handler was already attached, so the form
			// matches the task without waiting for a change.
			if ( !_subscribing2ExecStateChange && _activeTask != null ) {
				_activeTask.ExecutionStateChanged += new ExecutionStateChangedEventHandler(_rapid_ExecutionChange);
				_subscribing2ExecStateChange = true;
			}
			if ( _activeTask != null ) {
				ShowOrHideTuning( _activeTask.ExecutionState );
			}
		}

		/// <summary>
		/// Unsubscribes to execution status changes.
		/// </summary>
		private void Unsubscribe2ExecutionStateChange() {
			if ( _subscribing2ExecStateChange && _activeTask != null ) {
				_activeTask.ExecutionStateChanged -= new ExecutionStateChangedEventHandler(_rapid_ExecutionChange);
				_subscribing2ExecStateChange = false;
			}
		}

		/// <summary>
		/// Handlers for the three signals use the same flag pattern as the execution state handler.
		/// </summary>
		private void SubscribeToWeldProcessSignal() {
			if ( !_subscribing2WeldProcess ) {
				_soArcProcActive.Changed += new SignalChangedEventHandler( _soArcProcActive_Changed );
				_subscribing2WeldProcess = true;
			}
		}

		private void UnsubscribeToWeldProcessSignal() {
			if ( _subscribing2WeldProcess ) {
				_soArcProcActive.Changed -= new SignalChangedEventHandler( _soArcProcActive_Changed );
				_subscribing2WeldProcess = false;
			}
		}

		private void SubscribeToNewArcData() {
			if ( !_subscribing2NewArcData ) {
				_soAwNewArcData.Changed += new SignalChangedEventHandler( _soAwNewArcData_Changed );
				_subscribing2NewArcData = true;
			}
		}

		private void UnsubscribeToNewArcData() {
			if ( _subscribing2NewArcData ) {
				_soAwNewArcData.Changed -= new SignalChangedEventHandler( _soAwNewArcData_Changed );
				_subscribing2NewArcData = false;
			}
		}

		private void SubscribeToPrefetch() {
			if ( !_subscribing2Prefetch ) {
				_soAwBlockTuning.Changed += new SignalChangedEventHandler( soAwBlockTuning_SignalChanged );
				_subscribing2Prefetch = true;
			}
		}

		private void UnsubscribeToPrefetch() {
			if ( _subscribing2Prefetch ) {
				_soAwBlockTuning.Changed -= new SignalChangedEventHandler( soAwBlockTuning_SignalChanged );
				_subscribing2Prefetch = false;
			}
		}
		#endregion

		#region Form display

		/// <summary>
		/// Delegate procedure for showing or hiding tuning window.
		/// </summary>
		/// <param name="sender">System.Object</param>
		/// <param name="e">ExecutionStateChangedEventArgs</param>
		private void DisplayArcViewExecuting (object sender, ExecutionStateChangedEventArgs e) {
			try {
				if (this.InvokeRequired) {
					BeginInvoke( new ExecutionStateChangedEventHandler(DisplayArcViewExecuting), new object[]{sender, e});
				} else {
					ShowOrHideTuning(e.ExecutionState);
				}
			} catch( Exception ) {}  // expected at close of applic when BeginInvoke->EndInvoke is aborted
		}

		/// <summary>
		/// Called when form needs to be adjusted depending on execution state
		/// </summary>
		/// <param name="status">ExecutionState</param>
		public void ShowOrHideTuning( ExecutionState status ) {
			// On the first Running state of a run, the form is placed at (0, 0) with a 640 by 390
			// client area. Later Running events only show it and bring it to the front. Any other
			// state hides it, resets the flag and notifies ArcSystemData that the window is
			// hidden.
			switch ( status ) {
				case ExecutionState.Running:
					if ( !_arcViewExecutingActive ) {
						ExecutionStart();
						// Place the form at upper left corner
						this.Location = new Point( 0,0 );
						this.ClientSize = new System.Drawing.Size(640, 390);
						_arcViewExecutingActive = true;
					}
					
					this.Visible = true;
					BringToFront();
					break;
				default:
					Visible = false;
					Invalidate();
					_arcViewExecutingActive = false;
					_arcSystemData.FireTuningWindowHiddenEvent();
					break;
			}
		}
		#endregion

		#region New system configuration

		/// <summary>
		/// Updates the displayed data in reponse to a new Portal system configuration.
		/// </summary>
		protected override void UpdateMaskingRules() {
			// The new configuration text is shown while the rules are rebuilt. Invoke waits until
			// the tunable variables have been updated on the UI thread before the text is set back
			// to no-tune-data.
			RefreshSplashText( this, new FlagEventArgs(true) );
			base.UpdateMaskingRules();
			Invoke( new EventHandler( UpdateTunableVariables ), new object[]{ this, EventArgs.Empty, } );
			RefreshSplashText( this, new FlagEventArgs(false) );
		}

		/// <summary>
		/// Adapts the parameterless update to the EventHandler signature that Invoke needs.
		/// </summary>
		private void UpdateTunableVariables( object sender, EventArgs e ) {
			UpdateTunableVariables();
		}
		#endregion
	}
}
