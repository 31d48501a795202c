/*
 * Shows the weld and weave tuning parameters of an arc welding system in two list tabs and lets
 * the user step, revert or re-base each one from a command bar. The constructor registers the main
 * tuning handle and, while executing, any plug-in handles. Each variable becomes a list row whose
 * Tag is a TuningBundle pairing the handle with that variable. When not executing, it loads the
 * welddata and weavedata symbols of the active weld task into selectors, and choosing a data set
 * first saves the previously loaded set. TuneData reads the selected variable through its handle,
 * changes it and writes it back unless _blockTuning is set, then refreshes the list. OK saves
 * every loaded domain and closes the view.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System.Runtime.CompilerServices;
using TabControl = DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl;
using TabPage = DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using ColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using Panel = System.Windows.Forms.Panel;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;
using ImageList = System.Windows.Forms.ImageList;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// Two-tab tuning view, one tab for weld parameters and one for weave parameters; also receives
	/// activation calls through ITacActivation.
	/// </summary>
	public class ArcViewTuning : ArcCtrlMasterDlg, DRAVEVIO.Robotics.Taf.Base.ITacActivation
	{
		private DRAVEVIO.Robotics.Controllers.Controller _controller;
		/// <summary>
		/// Created only when executing, in AddTuningPlugIns; disposed and set back to null when
		/// Init fails or it returns no handles.
		/// </summary>
		protected ITuneHelper _iTuneHelper;
        /// <summary>
        /// Plug-in tuning handles returned by _iTuneHelper; each one is queried for variables and
        /// added to _allTuningHandles.
        /// </summary>
        protected ITune[] _iTuneHandles;

		/// <summary>
		/// The four command-bar actions, dispatched on in TuneData.
		/// </summary>
		private enum TuningMethod { Increase, Decrease, Revert, UpdateOrigin};

		/// <summary>
		/// Holds _rwArcTuningVars first, then any plug-in handles; AddAllVariablesToInternalLists
		/// queries each again to rebuild the rows, and Dispose disposes each.
		/// </summary>
		protected List<ITune> _allTuningHandles;			// internal registry of active tuning objects
		/// <summary>
		/// Main tuning handle: NewWeldData and NewWeaveData point it at the chosen RAPID symbol,
		/// and WriteVariables saves one domain through it.
		/// </summary>
		private RWArcTuningVariables _rwArcTuningVars;

		private ArcDclWrapper _arcDclWrapper;
		private ArcSystemData _arcSystemData;

		/// <summary>
		/// Every caption, column heading and button image in this view is loaded through this
		/// resource manager.
		/// </summary>
		private TpsResourceManager _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));
		
		/// <summary>
		/// Tab 0 holds the weld list and tab 1 the weave list; the code switches on SelectedIndex
		/// with those two values throughout.
		/// </summary>
		protected TabControl _tabView;
		protected TabPage _tpsTabPageWeldTuning;
		protected TabPage _tpsTabPageWeaveTuning;
		protected Panel pnlWeldTuning;
		protected Panel pnlWeaveTuning;
		protected Label lblSelWeldData;

		protected ListView _weldDataListView;
        
		protected MainMenu _mainMenu;
		/// <summary>
		/// Hosts _mainMenu, whose items are added in the constructor.
		/// </summary>
		protected CommandBar cmdBarOffLineTuning;
		protected MenuItem cmdBarItemMinus;
		protected MenuItem cmdBarItemPlus;
		protected MenuItem cmdBarItemRevert;
		protected MenuItem cmdBarItemMeas;
		protected MenuItem cmdBarItemChangeRobot;

		protected ColumnHeader cmnParameter;
		protected ColumnHeader cmnTuning;
		protected ColumnHeader cmnPresent;
		protected ColumnHeader cmnOrigin;
		protected ColumnHeader cmnUnit;

		protected ListView _weaveDataListView;
		/// <summary>
		/// Backing list for weld rows. The weld view is rebuilt from it on each fill, whereas weave
		/// rows live directly in _weaveDataListView.Items.
		/// </summary>
		protected List<ListViewItem> _weldDataListViewItems = new List<ListViewItem>();

		/// <summary>
		/// Weave list columns, with the same five headings as the weld list: parameter, tuning,
		/// present, origin, unit.
		/// </summary>
		protected ColumnHeader columnHeaderParam;
		protected ColumnHeader columnHeaderTuning;
		protected ColumnHeader columnHeaderPresent;
		protected ColumnHeader columnHeaderOrigin;
		protected ColumnHeader columnHeaderUnit;
		protected Label lblSelWeaveData;
		protected Label lblWelddataPath;
		protected Label lblWeavedataPath;
		protected Label lblWelddataDefinedIn;
		protected Label lblWeavedataDefinedIn;
		protected ComboBox comboWeldData;
		protected ComboBox comboWeaveData;
		protected TextBox txtBoxWeldData;
		protected TextBox txtBoxWeaveData;
		protected Button btnSelWeldData;
		protected Button btnSelWeaveData;
		/// <summary>
		/// Selection dialog for large data sets; created on each "..." click and disposed in
		/// SelectDataDialog_Closed.
		/// </summary>
		internal SelectDataDialog _selData;

		/// <summary>
		/// Symbols of the active weld task found by data type; this view owns them and disposes
		/// them on every reload and in Dispose.
		/// </summary>
		private RapidSymbol[] _RDIC_welddata;
		private RapidSymbol[] _RDIC_weavedata;

		// The data sets that tuning writes, named in SaveAllVariables' error message. While
		// executing, tuning is written to the internal data.
		private string _weldDataName = "InternalWeld_W";
		private string _weaveDataName = "InternalWeave_W";

		private ArrayList	_activeWeldSubitems;
		private ArrayList	_activeWeaveSubitems;
		
		/// <summary>
		/// Set from the constructor argument. When true, no data-set selectors are built, plug-in
		/// handles are added, and the Measure button is not tied to Revert's state.
		/// </summary>
		private bool	_executing;
		/// <summary>
		/// Set after the first fill of each list; NewWeldData, NewWeaveData and SaveAllVariables
		/// only save a domain once its flag is set.
		/// </summary>
		private bool	_weldDataInitialized;
		private bool	_weaveDataInitialized;
		/// <summary>
		/// Set by PrintWeldingRobotName; the robot name is shown only when this is true.
		/// </summary>
		private bool	_mArc;
		/// <summary>
		/// Read by UpdateCmdbarEnabledStates and TuneData; volatile, so every read sees the latest
		/// value written from any thread.
		/// </summary>
		protected volatile bool	_blockTuning;

		/// <summary>
		/// True only while ITacActivation.Activate runs; NewWeldData skips its save while it is
		/// set.
		/// </summary>
		private bool	_iTafActivated;

		// Unit strings
		private String _lengthUnit = string.Empty;
		private String _feedUnit = string.Empty;
		private String _velocityUnit = string.Empty;

		// Variables for visual components
		private int _titleHeight = 24;
		
		// Variable for thread-safety
		protected object _lockPluginOperation = new object();

		#region Creator
		/// <summary>
		/// The order matters: the menu must exist before items are added, and the main handle must
		/// be registered before LoadComboBoxes, because loading a data set calls _rwArcTuningVars
		/// and fills from its rows.
		/// </summary>
		public ArcViewTuning(DRAVEVIO.Robotics.Controllers.Controller controller, bool executing) : base()
		{
			// Creates _mainMenu, which the items below are added to.
			InitializeComponent();
            
			_controller = controller;
			_arcDclWrapper = new ArcDclWrapper();
			
            _arcSystemData = new ArcSystemData();

			// Minus and plus carry no text, only an image; GetTuningButtonImage(false, true) gives
			// the enabled minus icon.
			cmdBarItemMinus = new MenuItem();
			cmdBarItemMinus.Text = string.Empty;
			cmdBarItemMinus.Image = GetTuningButtonImage(false, true);
			cmdBarItemMinus.Width = 128;
			cmdBarItemMinus.Click +=new EventHandler(cmdBarItemDecrease_Pressed);
			_mainMenu.MenuItems.Add(cmdBarItemMinus);

			cmdBarItemPlus = new MenuItem();
			cmdBarItemPlus.Text = string.Empty;
			cmdBarItemPlus.Image = GetTuningButtonImage(true, true);
			cmdBarItemPlus.Width = 128;
			cmdBarItemPlus.Click += new EventHandler(cmdBarItemIncrease_Pressed);
			_mainMenu.MenuItems.Add(cmdBarItemPlus);
            
			cmdBarItemRevert = new MenuItem();
			cmdBarItemRevert.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_REVERT");
			cmdBarItemRevert.Width = 128;
			cmdBarItemRevert.Click += new EventHandler(cmdBarItemRevert_Pressed);
			_mainMenu.MenuItems.Add(cmdBarItemRevert);

			cmdBarItemMeas = new MenuItem();
			cmdBarItemMeas.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_UPDATEORG");
			cmdBarItemMeas.Width = 128;
			cmdBarItemMeas.Click += new EventHandler(cmdBarItemUpdOrg_Pressed);
			_mainMenu.MenuItems.Add(cmdBarItemMeas);

			// Despite its field name, this item shows the OK text and saves and closes through
			// cmdBarItemOK_Pressed.
			cmdBarItemChangeRobot = new MenuItem();
			cmdBarItemChangeRobot.Text = _tpsRm.GetString("COMMON_TXT_OK");
			cmdBarItemChangeRobot.Width = 128;
			cmdBarItemChangeRobot.Click += new EventHandler(cmdBarItemOK_Pressed);
			_mainMenu.MenuItems.Add(cmdBarItemChangeRobot);

            // Adds the main handle's rows before any data set is loaded.
            AddRWArcTuningVariables();

		    // Not executing: the weld and weave selectors are built and the first data sets
		    // loaded. Executing: plug-in rows are added and no selector is built.
		    if(executing==false)
		    {
		        LoadComboBoxes();
		    }
		    else
		    {
		        AddTuningPlugIns();
		    }
		        
            // Assigned only after the branch above, so _executing still holds its default false
            // while LoadComboBoxes runs.
            _executing = executing;
		
		    // Fills the base class's block flags from the selected system before the view is
		    // shown.
		    CheckBlockingStatus();
		    PrintWeldingRobotName();
		}
		#endregion

		#region Events

		// we need an event because this object gets opened and closed several times while
		// tuning takes place 
		public event System.EventHandler CloseClick;
		
		/// <summary>
		/// Raises CloseClick with this view as sender; does nothing when no handler is attached.
		/// </summary>
		protected virtual void OnCloseClick(EventArgs e)
		{
			if (CloseClick != null) 
			{
				CloseClick(this, e);
			}
		}

		#endregion

		#region Dispose

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			// Runs once while the form is not yet disposed. An exception in any step is traced and
			// not rethrown, so the steps after it, base.Dispose included, do not run.
			try 
			{
				if(!IsDisposed){
					if(disposing)
					{
						if (_RDIC_welddata != null)
						{
							foreach (RapidSymbol rdic in _RDIC_welddata)
							{
								if (rdic != null)
									rdic.Dispose();
							}
							_RDIC_welddata = null;
						}

						if (_RDIC_weavedata != null)
						{
							foreach (RapidSymbol rdic in _RDIC_weavedata)
							{
								if (rdic != null)
									rdic.Dispose();
							}
							_RDIC_weavedata = null;
						}
					
						if(_rwArcTuningVars != null)
						{
							_rwArcTuningVars.Dispose();
							_rwArcTuningVars = null;
						}

						if (_iTuneHelper != null)
						{
							_iTuneHelper.Dispose();
							_iTuneHelper = null;
						}

                        if (_allTuningHandles != null)
                        {
                            foreach (ITune handle in _allTuningHandles)
                            {
                                handle.Dispose();
                            }
							// Nulled under the same lock that AddRWArcTuningVariables and
							// AddTuningPlugIns use when they assign or add to the list.
							lock (_lockPluginOperation) 
							{
								_allTuningHandles = null;
							}
                        }

						if (_arcDclWrapper != null)
						{
							_arcDclWrapper.Dispose();
							_arcDclWrapper = null;
						}
			
						if(_arcSystemData != null)
						{
							_arcSystemData.Dispose();
							_arcSystemData = null;
						}

						if(_tabView != null)
						{
							_tabView.Dispose();
							_tabView = null;
						}
						if(cmdBarOffLineTuning != null)
						{
							cmdBarOffLineTuning.Dispose();
							cmdBarOffLineTuning = null;
						}
						
						if (_activeWeaveSubitems != null)
							_activeWeaveSubitems = null;
						if (_activeWeldSubitems != null)
							_activeWeldSubitems = null;
					}
				}
				base.Dispose(disposing);
			}
			catch (Exception ex) 
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
			}
		}

		#endregion

		#region private implementation
		
		/// <summary>
		/// Delegates to the main handle; only _rwArcTuningVars is told, not the plug-in handles.
		/// </summary>
		protected virtual void UpdateMaskingRules()
		{
			_rwArcTuningVars.UpdateMaskingRules();
		}

		// event when selecting a different tab
		protected virtual void OnTabSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateCmdbarEnabledStates();
		}

		// activate or invalidate tuning buttons
		protected void UpdateCmdbarEnabledStates()
		{
			bool	newEnableState = (_blockTuning == false);

			// something to tune?
			if(newEnableState)
			{
				switch(_tabView.SelectedIndex)
				{
					case 0:
					{
						newEnableState = (_weldDataListView.SelectedIndex != -1);
					}
					break;
					case 1:
					{
						newEnableState = (_weaveDataListView.SelectedIndex != -1);
					}
					break;
				}
			}

			// set cmdbar interface
			cmdBarItemMinus.Image = GetTuningButtonImage(false, newEnableState);
			cmdBarItemPlus.Image = GetTuningButtonImage(true, newEnableState);
			cmdBarItemMinus.Enabled = newEnableState;
			cmdBarItemPlus.Enabled = newEnableState;
			cmdBarItemRevert.Enabled = newEnableState;
			// While executing, Measure keeps whatever state it has; otherwise it follows Revert.
			if(!_executing)
			{
				cmdBarItemMeas.Enabled = cmdBarItemRevert.Enabled;
			}

			// Clearing the selection means the user must pick a row again once tuning is enabled.
			if(newEnableState == false)
			{
				switch(_tabView.SelectedIndex)
				{
					case 0:
					{
						_weldDataListView.SelectedIndex = -1;
						_weldDataListView.Invalidate();
					}
					break;
					case 1:
					{
						_weaveDataListView.SelectedIndex = -1;
						_weaveDataListView.Invalidate();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Chooses one of four icons: blue when enabled, gray when disabled, plus or minus by the
		/// positive flag.
		/// </summary>
		protected System.Drawing.Image GetTuningButtonImage(bool positive, bool enabled)
		{
			if(positive)
			{
				if(enabled)
				{
					return _tpsRm.GetImage("tpu-blueplus32.gif");
				}
				else
				{
					return _tpsRm.GetImage("tpu-grayplus32.gif");
				}
			}
			else
			{
				if(enabled)
				{
					return _tpsRm.GetImage("tpu-blueminus32.gif");
				}
				else
				{
					return _tpsRm.GetImage("tpu-grayminus32.gif");
				}
			}
		}

		// fill the weld data listview with the current values
		protected void FillListViewWithWeldData()
		{
			double 
				origin, 
				value; 

			ListViewItem
				activeItem = _weldDataListView.SelectedItem;

			// Rows are added back one by one below, so any row not re-added disappears from the
			// view.
			_weldDataListView.Items.Clear();
			try 
			{
				TuningBundle
					bundle;

				ITune.TuningVariable
					tuningInfo;

				// Weld tuning items are kept in _weldDataListViewItems, which
				// AddVariablesToListView fills for the WeldTuning domain. The weld view is rebuilt
				// from them on every fill, so items that are disabled on this read are left out.
				foreach(ListViewItem item in _weldDataListViewItems)
				{
					// Rows without a TuningBundle tag are skipped and not re-added.
					bundle = item.Tag as TuningBundle;
					if(bundle != null)
					{
						// bundle.tuningInfo only supplies the name; the value, origin, unit and
						// enabled state come fresh from the handle.
						bundle.handle.ReadVariable(
							bundle.tuningInfo.Name, 
							out tuningInfo
							);

						item.Text = tuningInfo.NameToDisplay;
						// A disabled variable has its cells blanked and is left out of the view
						// until a later read reports it enabled.
						item.Enabled = tuningInfo.Enabled;
						if(item.Enabled == false)
						{
							foreach(ListViewSubItem sub in item.SubItems)
								sub.Text = "";
							continue;
						}
						_weldDataListView.Items.Add(item);

						value = (double)Math.Round((decimal)tuningInfo.Value, 2);
						item.SubItems[2].Text = value.ToString();

						// Weld units are passed through PrettyPrintUnit; the weave list shows the
						// raw unit string.
						item.SubItems[4].Text = _arcSystemData.PrettyPrintUnit(tuningInfo.Unit);
						if (tuningInfo.UsingOriginalValue)
						{
							value = tuningInfo.Value - tuningInfo.OriginalValue;
							value = (double)Math.Round((decimal)value, 2);
							item.SubItems[1].Text = value.ToString();
							origin = (double)Math.Round((decimal)tuningInfo.OriginalValue, 2);
							item.SubItems[3].Text = origin.ToString();
						}
						else
						{
							item.SubItems[1].Text = "-";
							item.SubItems[3].Text = "-";
						}
					}
				}

				// From now on, switching the weld data set saves this domain first.
				_weldDataInitialized = true;
				if(activeItem != null)
				{
					// The selection is restored by item reference; IndexOf gives -1 for a row that
					// was dropped as disabled.
					_weldDataListView.SelectedIndex = _weldDataListView.Items.IndexOf(activeItem);
					_weldDataListView.EnsureVisible(activeItem.Index);
				}
				_weldDataListView.Invalidate();
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "FillListViewWithWeldData", ex);
			}
        }

		// fill the weave data listview with the current values
		protected void FillListViewWithWeaveData()
		{
			// Updates the weave rows in place, since weave rows are kept directly in the view;
			// enabled state from the read is not applied here. Values are rounded and laid out in
			// the same columns as the weld list.
			try 
			{
				double 
					origin, 
					value;

				ListViewItem
					activeItem = _weaveDataListView.SelectedItem;

				TuningBundle
					bundle;

				ITune.TuningVariable
					tuningInfo;

				foreach(ListViewItem item in _weaveDataListView.Items)
				{
					bundle = item.Tag as TuningBundle;
					if(bundle != null)
					{
						bundle.handle.ReadVariable(
							bundle.tuningInfo.Name, 
							out tuningInfo
							);

						value = (double)Math.Round((decimal)tuningInfo.Value, 2);
						item.SubItems[2].Text = value.ToString();
						item.SubItems[4].Text = tuningInfo.Unit;
						if (tuningInfo.UsingOriginalValue)
						{
							value = tuningInfo.Value - tuningInfo.OriginalValue;
							value = (double)Math.Round((decimal)value, 2);
							item.SubItems[1].Text = value.ToString();
							origin = (double)Math.Round((decimal)tuningInfo.OriginalValue, 2);
							item.SubItems[3].Text = origin.ToString();
						}
						else
						{
							item.SubItems[1].Text = "-";
							item.SubItems[3].Text = "-";
						}
					}
				}

			    _weaveDataInitialized = true;
				if(activeItem != null)
				{
					_weaveDataListView.SelectedIndex = _weaveDataListView.Items.IndexOf(activeItem);
					_weaveDataListView.EnsureVisible(activeItem.Index);
				}
				_weaveDataListView.Invalidate();
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "FillListViewWithWeaveData", ex);
			}
		}
		#endregion

		#region From the Windows Designer

		/// <summary>
		/// Builds the tabs, lists, labels and command bar. The tab view height is 390 minus the
		/// command bar height minus _titleHeight, and the command bar sits at y = 345 - 24 = 321,
		/// below the tabs.
		/// </summary>
		private void InitializeComponent()
		{
			#region instantiations
			this.cmdBarOffLineTuning = new CommandBar();
			this.pnlWeldTuning = new Panel();
			this._weldDataListView = new ListView();
			this.cmnParameter = new ColumnHeader();
			this.lblSelWeldData = new System.Windows.Forms.Label();
			this.pnlWeaveTuning = new System.Windows.Forms.Panel();
			this._weaveDataListView = new ListView();
			this.columnHeaderParam = new ColumnHeader();
			this.lblSelWeaveData = new System.Windows.Forms.Label();
			this.lblWelddataPath = new System.Windows.Forms.Label();
			this.lblWeavedataPath = new System.Windows.Forms.Label();
			this.lblWelddataDefinedIn = new System.Windows.Forms.Label();
			this.lblWeavedataDefinedIn = new System.Windows.Forms.Label();
			this._tabView = new TabControl();
			this._tpsTabPageWeldTuning = new TabPage();
			this._tpsTabPageWeaveTuning = new TabPage();
			this.cmnParameter.Width = 128;
			cmnParameter.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDPARAM");
			cmnTuning = new ColumnHeader();
			this.cmnTuning.Width = 128;
			cmnTuning.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDTUNING");
			cmnPresent = new ColumnHeader();
			this.cmnPresent.Width = 128;
			cmnPresent.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDPRESENT");
			cmnOrigin = new ColumnHeader();
			this.cmnOrigin.Width = 128;
			cmnOrigin.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDORIGIN");
			cmnUnit = new ColumnHeader();
			this.cmnUnit.Width = 128;
			cmnUnit.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDUNIT");
			this.columnHeaderParam.Width = 128;
			columnHeaderParam.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDPARAM");
			columnHeaderTuning = new ColumnHeader();
			this.columnHeaderTuning.Width = 128;
			columnHeaderTuning.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDTUNING");
			columnHeaderPresent = new ColumnHeader();
			this.columnHeaderPresent.Width = 128;
			columnHeaderPresent.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDPRESENT");
			columnHeaderOrigin = new ColumnHeader();
			this.columnHeaderOrigin.Width = 128;
			columnHeaderOrigin.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDORIGIN");
			columnHeaderUnit = new ColumnHeader();
			this.columnHeaderUnit.Width = 128;
			columnHeaderUnit.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDUNIT");
			#endregion

			#region _tabView
			ImageList		imageList = new ImageList();
			imageList.ImageSize = new Size(32,32);
			imageList.Images.Add(_tpsRm.GetImage("weldTuning32.gif"));
			imageList.Images.Add(_tpsRm.GetImage("weaveTuning32.gif"));
			_tabView.ImageList = imageList;
			_tabView.Size = new System.Drawing.Size(640, 390-cmdBarOffLineTuning.Height-_titleHeight);
			_tabView.BackColor = Color.White;
			_tabView.Location = new System.Drawing.Point(0,-1);
            
			// 
			// _tpsTabPageWeldTuning
			// 
			_tpsTabPageWeldTuning.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_WELDTUNING");
			_tpsTabPageWeldTuning.ImageIndex = 0;
			_tpsTabPageWeldTuning.Visible = true;
			_tpsTabPageWeldTuning.Controls.Add(pnlWeldTuning);
			_tpsTabPageWeldTuning.Controls.Add(_weldDataListView);
			// 
			// _tpsTabPageWeaveTuning
			// 
			_tpsTabPageWeaveTuning.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_WEAVETUNING");
			_tpsTabPageWeaveTuning.ImageIndex = 1;
			_tpsTabPageWeaveTuning.Visible = true;
			_tpsTabPageWeaveTuning.Controls.Add(pnlWeaveTuning);
			_tpsTabPageWeaveTuning.Controls.Add(_weaveDataListView);
			// 
			// _tabView
			// 
			_tabView.TabPages.Add(_tpsTabPageWeldTuning);
			_tabView.TabPages.Add(_tpsTabPageWeaveTuning);

			_tabView.SelectedIndex = 0;
			_tabView.SelectedIndexChanged += new System.EventHandler(this._tabView_SelectedIndexChanged);
			#endregion

			#region cmdBarOffLineTuning
			_mainMenu = new MainMenu();
			
			cmdBarOffLineTuning.Font = TpsFont.Font13;
			cmdBarOffLineTuning.Location = new System.Drawing.Point(0,345-_titleHeight);
			cmdBarOffLineTuning.Size = new System.Drawing.Size(640, 43);
			cmdBarOffLineTuning.Text = "tpsCtrlCmdBar1";
			cmdBarOffLineTuning.Menu = _mainMenu;
			#endregion

			#region panels
			pnlWeldTuning.Controls.Add(this.lblSelWeldData);
			pnlWeldTuning.Controls.Add(this.lblWelddataPath);
			pnlWeldTuning.Controls.Add(this.lblWelddataDefinedIn);
			pnlWeldTuning.Location = new System.Drawing.Point(1, 0); 
			pnlWeldTuning.Size = new System.Drawing.Size(639, 112);
			pnlWeldTuning.BackColor = Color.White;
			pnlWeaveTuning.Controls.Add(this.lblSelWeaveData);
			pnlWeaveTuning.Controls.Add(this.lblWeavedataPath);
			pnlWeaveTuning.Controls.Add(this.lblWeavedataDefinedIn);
			pnlWeaveTuning.Location = new System.Drawing.Point(1, 0); 
			pnlWeaveTuning.Size = new System.Drawing.Size(639, 112);
			pnlWeaveTuning.BackColor = Color.White;
			#endregion

			#region list views
			// 
			// _weldDataListView
			// 
			_weldDataListView.Columns.Add(cmnParameter);
			_weldDataListView.Columns.Add(cmnTuning);
			_weldDataListView.Columns.Add(cmnPresent);
			_weldDataListView.Columns.Add(cmnOrigin);
			_weldDataListView.Columns.Add(cmnUnit);
			_weldDataListView.ForeColor = System.Drawing.Color.Black;
			_weldDataListView.Location = new System.Drawing.Point(0, 126); 
			_weldDataListView.Size = new System.Drawing.Size(639, 158);
			_weldDataListView.View = System.Windows.Forms.View.Details;
			_weldDataListView.Font = TpsFont.Font13;
			_weldDataListView.BringToFront();
			_weldDataListView.ShowSelection = true;
			_weldDataListView.ItemActivate +=new EventHandler(this.weldDataListView_ItemClick);
			// 
			// _weaveDataListView
			// 
			_weaveDataListView.Columns.Add(columnHeaderParam);
			_weaveDataListView.Columns.Add(columnHeaderTuning);
			_weaveDataListView.Columns.Add(columnHeaderPresent);
			_weaveDataListView.Columns.Add(columnHeaderOrigin);
			_weaveDataListView.Columns.Add(columnHeaderUnit);
			_weaveDataListView.ForeColor = System.Drawing.Color.Black;
			_weaveDataListView.Location = new System.Drawing.Point(0, 126); 
			_weaveDataListView.Size = new System.Drawing.Size(639, 158);
			_weaveDataListView.View = System.Windows.Forms.View.Details;
			_weaveDataListView.Font = TpsFont.Font13;
			_weaveDataListView.BringToFront();
			_weaveDataListView.ShowSelection = true;
            _weaveDataListView.ItemActivate += new EventHandler(this.weaveDataListView_ItemClick);
			#endregion

			#region labels
			// 
			// lblSelWeldData
			// 
			lblSelWeldData.Font = TpsFont.Font11b;
			lblSelWeldData.Location = new System.Drawing.Point(64, 50);
			lblSelWeldData.Size = new System.Drawing.Size(195, 23);
			lblSelWeldData.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_SELWELDDATA") + ":";
			// 
			// lblSelWeaveData
			// 
			lblSelWeaveData.Font = TpsFont.Font11b;
			lblSelWeaveData.Location = new System.Drawing.Point(64, 50);
			lblSelWeaveData.Size = new System.Drawing.Size(195, 23);
			lblSelWeaveData.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_SELWEAVEDATA") + ":";
			// 
			// lblWelddataPath
			// 
			lblWelddataPath.Font = TpsFont.Font11b;
			lblWelddataPath.ForeColor = System.Drawing.Color.Black;
			lblWelddataPath.Location = new System.Drawing.Point(260, 90);
			lblWelddataPath.Size = new System.Drawing.Size(380, 30);
			lblWelddataPath.Text = "";
			// 
			// lblWelddataDefinedIn
			// 
			lblWelddataDefinedIn.Font = TpsFont.Font11b;
			lblWelddataDefinedIn.ForeColor = System.Drawing.Color.Black;
			lblWelddataDefinedIn.Location = new System.Drawing.Point(64, 90);
			lblWelddataDefinedIn.Size = new System.Drawing.Size(199, 30);
			lblWelddataDefinedIn.Text =  _tpsRm.GetString("OPT560_AWTUN_TXT_DATADEFIN");
			// 
			// lblWeavedataPath
			// 
			lblWeavedataPath.Font = TpsFont.Font11b;
			lblWeavedataPath.ForeColor = System.Drawing.Color.Black;
			lblWeavedataPath.Location = new System.Drawing.Point(260, 90);
			lblWeavedataPath.Size = new System.Drawing.Size(380, 30);
			lblWeavedataPath.Text = "";
			// 
			// lblWeavedataDefinedIn
			// 
			lblWeavedataDefinedIn.Font = TpsFont.Font11b;
			lblWeavedataDefinedIn.ForeColor = System.Drawing.Color.Black;
			lblWeavedataDefinedIn.Location = new System.Drawing.Point(64, 90);
			lblWeavedataDefinedIn.Size = new System.Drawing.Size(199, 30);
			lblWeavedataDefinedIn.Text =  _tpsRm.GetString("OPT560_AWTUN_TXT_DATADEFIN");
			#endregion
			
			this.BackColor = Color.White;
			
			this.MainPanel.Controls.Add(this.cmdBarOffLineTuning);
			this.MainPanel.Controls.Add(_tabView);
			
            this.Size = new Size(640, 390);

			this.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CAPTION");
		}


		#endregion

		#region RAPID data handling, of basically welddata and move modules


		// get all data of type welddata and weavedata and fill in the combo boxes with
		// the data names
		private void LoadComboBoxes()
		{
			// The previous symbol arrays are disposed before they are replaced, because this view
			// owns them.
			if (_RDIC_welddata != null) 
			{
				foreach (RapidSymbol rdic in _RDIC_welddata)
				{
					if (rdic != null)
						rdic.Dispose();
				}
				_RDIC_welddata = null;
			}
			if (_RDIC_weavedata != null) 
			{
				foreach (RapidSymbol rdic in _RDIC_weavedata)
				{
					if (rdic != null)
						rdic.Dispose();
				}
				_RDIC_weavedata = null;
			}

			// The selected system number picks the data type names: 1 searches welddata/weavedata,
			// 2 welddata1/weavedata1, 3 welddata2/weavedata2.
			int iActivSystemNr = _arcSystemData.GetSelectedSystem();
			string sActivWeldTask;  
			sActivWeldTask  = _arcSystemData.GetActiveWeldTask();

			switch (iActivSystemNr)
			{
				case 1:
					_RDIC_welddata  = _arcDclWrapper.GetDataByType(sActivWeldTask, "welddata",  SymbolSearchMethod.Block);
					_RDIC_weavedata = _arcDclWrapper.GetDataByType(sActivWeldTask, "weavedata", SymbolSearchMethod.Block);
					break;

				case 2:
					_RDIC_welddata  = _arcDclWrapper.GetDataByType(sActivWeldTask, "welddata1",  SymbolSearchMethod.Block);
					_RDIC_weavedata = _arcDclWrapper.GetDataByType(sActivWeldTask, "weavedata1", SymbolSearchMethod.Block);
					break;

				case 3:
					_RDIC_welddata  = _arcDclWrapper.GetDataByType(sActivWeldTask, "welddata2",  SymbolSearchMethod.Block);
					_RDIC_weavedata = _arcDclWrapper.GetDataByType(sActivWeldTask, "weavedata2", SymbolSearchMethod.Block);
					break;
			}

			#region manage a combobox for welddata and a second one for weavedata

			// first data container, i.e. welddata

			// release combo
			if (txtBoxWeldData != null && pnlWeldTuning.Controls.Contains(txtBoxWeldData))
			{
				pnlWeldTuning.Controls.Remove(txtBoxWeldData);
				txtBoxWeldData.Dispose();
				txtBoxWeldData = null;
			}
			if (btnSelWeldData != null && pnlWeldTuning.Controls.Contains(btnSelWeldData))
			{
				pnlWeldTuning.Controls.Remove(btnSelWeldData);
				btnSelWeldData.Dispose();
				btnSelWeldData = null;
			}
			if (comboWeldData != null && pnlWeldTuning.Controls.Contains(comboWeldData))
			{
				pnlWeldTuning.Controls.Remove(comboWeldData);
				comboWeldData.Dispose();
				comboWeldData = null;
			}

			// More than 20 symbols get a text box and a "..." button that opens SelectDataDialog,
			// and the first symbol in search order is loaded at once. Example: 25 symbols give the
			// text box, 20 give the combo.
			if(_RDIC_welddata.Length > 20)
			{
				txtBoxWeldData = new TextBox();
				txtBoxWeldData.Location = new System.Drawing.Point(260, 50);
				txtBoxWeldData.Size = new System.Drawing.Size(260, 30);
				txtBoxWeldData.Font = TpsFont.Font14;
				btnSelWeldData = new Button();
				btnSelWeldData.Location = new System.Drawing.Point(519, 50);
				btnSelWeldData.Size = new System.Drawing.Size(50, 30);
				btnSelWeldData.Text = "...";
				btnSelWeldData.Click += new EventHandler(this.btnSelWeldData_Click);
				pnlWeldTuning.Controls.Add(txtBoxWeldData);
				pnlWeldTuning.Controls.Add(btnSelWeldData);

				txtBoxWeldData.Text = _RDIC_welddata[0].Name;
				NewWeldData(_RDIC_welddata[0]);
			}
			else if(_RDIC_welddata.Length > 0)
			{
				// From 1 to 20 symbols fill a combo sorted by name. Setting SelectedIndex to 0 at
				// the end raises comboWeldData_SelectedIndexChanged, which loads the first name.
				comboWeldData = new ComboBox();
				comboWeldData.Font = TpsFont.Font14;
				comboWeldData.Location = new System.Drawing.Point(260, 50);
				comboWeldData.Size = new System.Drawing.Size(260, 30);
				comboWeldData.SelectedIndexChanged += new EventHandler(this.comboWeldData_SelectedIndexChanged);
				comboWeldData.Sorted = false;
				pnlWeldTuning.Controls.Add(comboWeldData);

				comboWeldData.Enabled = true;

				lblWelddataPath.Text = string.Empty;

				// Sort!
				List<RapidSymbol> sortedSymbols = new List<RapidSymbol>();
				sortedSymbols.AddRange(_RDIC_welddata);
				sortedSymbols.Sort(delegate(RapidSymbol x, RapidSymbol y) { return x.Name.CompareTo(y.Name); });

				foreach(RapidSymbol variable in sortedSymbols)
				{
					// Each symbol's RapidData is fetched only to test IsArray and is disposed
					// right after; array data is left out of the combo.
					RapidData rd = _controller.Rapid.GetRapidData(variable.Scope);
					using (rd)
					{
						if (!rd.IsArray)
							comboWeldData.Items.Add(new ComboBoxItem(variable.Name, variable));
					}
				}
				comboWeldData.SelectedIndex = 0;
			}
			else
			{
				// No symbols found: a disabled combo shows a placeholder whose value is null, so
				// its handler loads nothing, and the value columns are reset to "-".
				comboWeldData = new ComboBox();
				comboWeldData.Font = TpsFont.Font14;
				comboWeldData.Location = new System.Drawing.Point(260, 50);
				comboWeldData.Size = new System.Drawing.Size(260, 30);
				comboWeldData.SelectedIndexChanged += new EventHandler(this.comboWeldData_SelectedIndexChanged);
				comboWeldData.Sorted = false;
				pnlWeldTuning.Controls.Add(comboWeldData);
				comboWeldData.Items.Add(new ComboBoxItem(_tpsRm.GetString("OPT560_AWTUN_TXT_NOVARFOUND"), null));
				comboWeldData.Enabled = false;

				lblWelddataPath.Text = string.Empty;
				EraseSubitems(_weldDataListView);
			}
				
			// second data container, i.e. weavedata
			// release combo
			if (txtBoxWeaveData != null && pnlWeaveTuning.Controls.Contains(txtBoxWeaveData))
			{
				pnlWeaveTuning.Controls.Remove(txtBoxWeaveData);
				txtBoxWeaveData.Dispose();
				txtBoxWeaveData = null;
			}
			if (btnSelWeaveData != null && pnlWeaveTuning.Controls.Contains(btnSelWeaveData))
			{
				pnlWeaveTuning.Controls.Remove(btnSelWeaveData);
				btnSelWeaveData.Dispose();
				btnSelWeaveData = null;
			}
			if (comboWeaveData != null && pnlWeaveTuning.Controls.Contains(comboWeaveData))
			{
				pnlWeaveTuning.Controls.Remove(comboWeaveData);
				comboWeaveData.Dispose();
				comboWeaveData = null;
			}

			// Weave selectors follow the same three cases as weld: more than 20 symbols, 1 to 20,
			// or none.
			if(_RDIC_weavedata.Length > 20)
			{
				txtBoxWeaveData = new TextBox();
				txtBoxWeaveData.Location = new System.Drawing.Point(260, 50);
				txtBoxWeaveData.Size = new System.Drawing.Size(260, 30);
				txtBoxWeaveData.Font = TpsFont.Font14;
				btnSelWeaveData = new Button();
				btnSelWeaveData.Location = new System.Drawing.Point(519, 50);
				btnSelWeaveData.Size = new System.Drawing.Size(50, 30);
				btnSelWeaveData.Text = "...";
				btnSelWeaveData.Click += new EventHandler(btnSelWeaveData_Click);
				pnlWeaveTuning.Controls.Add(txtBoxWeaveData);
				pnlWeaveTuning.Controls.Add(btnSelWeaveData);

				txtBoxWeaveData.Text = _RDIC_weavedata[0].Name;
				NewWeaveData(_RDIC_weavedata[0]);
			}
			else if(_RDIC_weavedata.Length > 0)
			{
				comboWeaveData = new ComboBox();
				comboWeaveData.Font = TpsFont.Font14;
				comboWeaveData.Location = new System.Drawing.Point(260, 50);
				comboWeaveData.Size = new System.Drawing.Size(260, 30);
				comboWeaveData.SelectedIndexChanged += new EventHandler(this.comboWeaveData_SelectedIndexChanged);
				comboWeaveData.Sorted = false;
				pnlWeaveTuning.Controls.Add(comboWeaveData);

				comboWeaveData.Enabled = true;

				lblWeavedataPath.Text = string.Empty;

				// Sort!
				List<RapidSymbol> sortedSymbols = new List<RapidSymbol>();
				sortedSymbols.AddRange(_RDIC_weavedata);
				sortedSymbols.Sort(delegate(RapidSymbol x, RapidSymbol y) { return x.Name.CompareTo(y.Name); });

				foreach(RapidSymbol variable in sortedSymbols)
				{
					RapidData rd = _controller.Rapid.GetRapidData(variable.Scope);
					using (rd)
					{
						if (!rd.IsArray)
							comboWeaveData.Items.Add(new ComboBoxItem(variable.Name, variable));
					}
				}
				comboWeaveData.SelectedIndex = 0;
			}
			else
			{
				comboWeaveData = new ComboBox();
				comboWeaveData.Font = TpsFont.Font14;
				comboWeaveData.Location = new System.Drawing.Point(260, 50);
				comboWeaveData.Size = new System.Drawing.Size(260, 30);
				comboWeaveData.SelectedIndexChanged += new EventHandler(this.comboWeaveData_SelectedIndexChanged);
				comboWeaveData.Sorted = false;
				pnlWeaveTuning.Controls.Add(comboWeaveData);
				comboWeaveData.Items.Add(new ComboBoxItem(_tpsRm.GetString("OPT560_AWTUN_TXT_NOVARFOUND"), null));
				comboWeaveData.Enabled = false;

				lblWeavedataPath.Text = string.Empty;
				EraseSubitems(_weaveDataListView);
			}
		
			// A list is disabled only behind a disabled placeholder combo; with the text box the
			// combo is null, so the list stays enabled.
			_weldDataListView.Enabled = comboWeldData==null || comboWeldData.Enabled;
			if(!_weldDataListView.Enabled)
			{
				_weldDataListView.SelectedIndex = -1;
			}
			_weldDataListView.Invalidate();
			_weaveDataListView.Enabled = comboWeaveData==null || comboWeaveData.Enabled;
			if(!_weaveDataListView.Enabled)
			{
				_weaveDataListView.SelectedIndex = -1;
			}
			_weaveDataListView.Invalidate();

            #endregion
        }


		/// <summary>
		/// Sets every cell from column 1 onward to "-" on each row currently in the view; the name
		/// column stays.
		/// </summary>
		private void EraseSubitems(ListView listView)
		{
			try 
			{

				// Only loop over the value columns, skip the first column (name)
				for (int i=0; i<=listView.Items.Count-1; i++){
					for (int j=1; j<=listView.Items[i].SubItems.Count-1; j++){
						listView.Items[i].SubItems[j].Text  = "-";
					}
				}

			}
			catch (Exception ex) 
			{
				ExceptionHelp.HandleException(this, "EraseSubitems", ex);
			}
		}
		

		// new welddata object is chosen, update UI
		private void NewWeldData(RapidSymbol rdiWelddata)
		{
			if(_weldDataInitialized && !_iTafActivated)
			{
				SaveAllVariables(ITune.TuningDomain.WeldTuning);
			}
			_rwArcTuningVars.NewWeldData(rdiWelddata);
			_weldDataName = rdiWelddata.Name;
			FillListViewWithWeldData();

			// fromat output correctly
			String name = DataTextHelper.CreatePath(rdiWelddata.Scope);
			// A path that begins with "RAPID/" loses those six characters before it is shown.
			if (name.StartsWith("RAPID/") == true)
			{
				name = 	name.Remove(0, 6);
			}

			lblWelddataPath.Text = name;
		}

		private void comboWeldData_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The placeholder item carries a null value, so picking it does nothing.
			RapidSymbol rdiWelddata = comboWeldData.SelectedValue as RapidSymbol;
			if(rdiWelddata != null)
			{
				NewWeldData(rdiWelddata);
				UpdateCmdbarEnabledStates();
			}
		}

		// new weavedata object is chosen, update UI
		private void NewWeaveData(RapidSymbol rdiWeavedata)
		{
			// Unlike NewWeldData, this save checks only the initialized flag, so it also runs
			// during Activate.
			if(_weaveDataInitialized)
			{
				SaveAllVariables(ITune.TuningDomain.WeaveTuning);
			}
			_rwArcTuningVars.NewWeaveData(rdiWeavedata);
			_weaveDataName = rdiWeavedata.Name;
			FillListViewWithWeaveData();

			// fromat output correctly
			String name = DataTextHelper.CreatePath(rdiWeavedata.Scope);
			if (name.StartsWith("RAPID/") == true)
			{
				name = 	name.Remove(0, 6);
			}

			lblWeavedataPath.Text = name;
		}

		private void comboWeaveData_SelectedIndexChanged(object sender, EventArgs e)
		{
			RapidSymbol rdiWeavedata = comboWeaveData.SelectedValue as RapidSymbol;
			if(rdiWeavedata != null)
			{
				NewWeaveData(rdiWeavedata);
				UpdateCmdbarEnabledStates();
			}
		}

        /// <summary>
        /// Acts on the selected row of the active tab and returns when there is none. Example with
        /// Value 200, Increment 5, OriginalValue 180: Increase gives 205 and Decrease 195; Revert
        /// gives 180, but only when the variable tracks an origin; UpdateOrigin sets the origin to
        /// 200 and leaves the value.
        /// </summary>
        private void TuneData(TuningMethod method)
        {
			try
			{
				double
					originalValue = 0.0,
					currentValue = 0.0,
					increment = 0.0;
				ListViewItem
					activeItem = null;
			
				#region tuning varables

				switch(_tabView.SelectedIndex)
				{
					case 0:
					{
						if(_weldDataListView.SelectedItem != null)
                        {
                            activeItem = _weldDataListView.SelectedItem;
                        } 
						else 
						{
							return;
						}
					}
					break;
					case 1:
					{
						if(_weaveDataListView.SelectedItem != null)
                        {
                            activeItem = _weaveDataListView.SelectedItem;
                        } 
						else 
						{
							return;
						}
					}
					break;
				}

				TuningBundle
					bundle = activeItem.Tag as TuningBundle;

				if(bundle == null)
				{
					return;
				}

				ITune.TuningVariable
					tuningInfo = bundle.tuningInfo;
			
				// The current value and origin come from the handle, while the increment comes
				// from the bundle's variable as it was queried when the row was built.
				bundle.handle.ReadVariable(bundle.tuningInfo.Name, out tuningInfo); 
				currentValue = tuningInfo.Value;
				increment = bundle.tuningInfo.Increment;
				if (tuningInfo.UsingOriginalValue == true)
				{
					originalValue = tuningInfo.OriginalValue;
				}

				switch(method)
				{
					case TuningMethod.Increase:
					currentValue += increment;
						break;
					case TuningMethod.Decrease:
						currentValue -= increment;
						break;
					case TuningMethod.Revert:{
						if(tuningInfo.UsingOriginalValue)
							currentValue = originalValue;
						break;}
					case TuningMethod.UpdateOrigin:
						originalValue = currentValue;
						break;
				}

				tuningInfo.Value = currentValue;
				// The origin is written back only for variables that track one, so UpdateOrigin
				// has no effect on the others.
				if(tuningInfo.UsingOriginalValue)
					tuningInfo.OriginalValue = originalValue;
				

				// if blocked by first release, Tacking Wizard or AW block
				if(_blockTuning == false)
				{
					bundle.handle.WriteVariable(tuningInfo);
				}
				
				
				// refresh lists
				switch(_tabView.SelectedIndex)
				{
					case 0:{
						FillListViewWithWeldData();
						break;}
					case 1:{
						FillListViewWithWeaveData();
						break;}
				}
				#endregion
			}
			catch (Exception)
			{                
			}
        }

        #endregion

		#region basically initialization stuff

		private void CheckBlockingStatus()
		{
			// in automatic mode without auto inhibit nothing is blocked,
			// otherwise the block flags of the selected system apply

			if(_controller.OperatingMode == ControllerOperatingMode.Auto && _arcSystemData.Autoinhib_on == false)
			{
			
				BlockWelding = false;
				BlockWeaving = false;
				BlockTracking = false;
				BlockAll = false;
				return;
			}
			                    
			BlockWelding = _arcSystemData.GetBlockWelding();
			BlockWeaving = _arcSystemData.GetBlockWeaving();
			BlockTracking = _arcSystemData.GetBlockTracking();
			BlockAll = _arcSystemData.GetBlockAll();
		}

		private void PrintWeldingRobotName()
		{
			// The robot name is shown only when MrsArcOptionInstalled reports true.
			_mArc = _arcSystemData.MrsArcOptionInstalled();
			
			if(_mArc)
			{
				// get name of the selected welding robot and show that name in the FlexPendant
				WeldingRobot = _arcSystemData.ActiveWeldRobotName;
			}
		}
    
		/// <summary>
		/// Collects the bundle variable of every row now in the domain's view and writes them in
		/// one call. Weld rows dropped as disabled are not in the view and are not included. A
		/// GeneralException is logged and shown as a warning naming the data set, and other
		/// exceptions pass to the caller.
		/// </summary>
		private void SaveAllVariables(ITune.TuningDomain domain)
		{
			// A domain other than weld or weave writes this empty array.
			ITune.TuningVariable[] variables = new ITune.TuningVariable[0];
			TuningBundle bundle;
			switch(domain)
			{
				case ITune.TuningDomain.WeldTuning:
				{
					variables = new ITune.TuningVariable[_weldDataListView.Items.Count];
					for(int i=0; i<=_weldDataListView.Items.Count-1; i++)
					{
						bundle = _weldDataListView.Items[i].Tag as TuningBundle;
						variables[i] = bundle.tuningInfo;
					}
				break;}
				case ITune.TuningDomain.WeaveTuning:
				{
					variables = new ITune.TuningVariable[_weaveDataListView.Items.Count];
					for(int i=0; i<=_weaveDataListView.Items.Count-1; i++)
					{
						bundle = _weaveDataListView.Items[i].Tag as TuningBundle;
						variables[i] = bundle.tuningInfo;
					}
				break;}
			}
			try{
				_rwArcTuningVars.WriteVariables(domain, variables);
			}catch(GeneralException ex){

				DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException("ArcViewTuning", "SaveAllVariables", ex);
				DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox.Show(
					this, //owner
					null, //messageevent
					string.Format(_tpsRm.GetString("OPT560_AWDCL_TXT_ERR_WRITEVAR"), //text
					domain == ITune.TuningDomain.WeldTuning ? _weldDataName : _weaveDataName),
					_tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), //title
					System.Windows.Forms.MessageBoxIcon.Warning, //icon
					System.Windows.Forms.MessageBoxButtons.OK //buttons
					);
			}
		}

		/// <summary>
		/// Saves only the domains that have been loaded at least once.
		/// </summary>
		private void SaveAllVariables()
		{
			if(_weldDataInitialized)
			{
				SaveAllVariables(ITune.TuningDomain.WeldTuning);
			}
			if(_weaveDataInitialized)
			{
				SaveAllVariables(ITune.TuningDomain.WeaveTuning);
			}
		}

		/// <summary>
		/// Each variable becomes a row with its display name and four "-" cells, so that SubItems 1
		/// to 4 exist for the fill methods. Weld rows go to the backing list and appear at the next
		/// weld fill; weave rows go straight into the view. Variables of any other domain get no
		/// row.
		/// </summary>
		private void AddVariablesToListView(ITune handle, ITune.TuningVariable[] variables)
		{
			TuningBundle
				bundle;

			ListViewItem
				item;

			foreach(ITune.TuningVariable v in variables)
			{
				item = new ListViewItem();
				item.Text = v.NameToDisplay;
				item.SubItems.Add("-");
				item.SubItems.Add("-");
				item.SubItems.Add("-");
				item.SubItems.Add("-");

				bundle = new TuningBundle();
				bundle.handle = handle;
				bundle.tuningInfo = v;
				item.Tag = bundle;

				switch(v.Domain)
				{
					case ITune.TuningDomain.WeldTuning:
					{
						_weldDataListViewItems.Add(item);
					}
					break;
					case ITune.TuningDomain.WeaveTuning:
					{
						_weaveDataListView.Items.Add(item);
					}
					break;
				}
			}
		}
		
		private void AddRWArcTuningVariables()
		{
			lock (_lockPluginOperation) 
			{
				// A new list replaces the old one, so the main handle is always the first entry.
				_allTuningHandles = new List<ITune>();
			}

			_rwArcTuningVars = new RWArcTuningVariables();

			ITune.TuningVariable[] variables = _rwArcTuningVars.QueryVariables();
			AddVariablesToListView(_rwArcTuningVars, variables);
			lock (_lockPluginOperation) 
			{
				_allTuningHandles.Add(_rwArcTuningVars);
			}
		}

		/// <summary>
		/// When Init fails or no handles come back, the helper is released and only the main
		/// handle's rows remain. An exception part way through is swallowed and keeps whatever
		/// handles were already added.
		/// </summary>
		private void AddTuningPlugIns()
		{
			try
			{
				_iTuneHelper = new ITuneHelper();
				bool bSucceeded = _iTuneHelper.Init();
				
				// release wrapper on error
				if(bSucceeded == false)
				{
					_iTuneHelper.Dispose();
					_iTuneHelper = null;
				}
				else
				{
					// get the tune handles
					_iTuneHandles = _iTuneHelper.GetITuneHandles();
					// release wrapper ifError in handle retrieval
					if(_iTuneHandles == null)
					{
						_iTuneHelper.Dispose();
						_iTuneHelper = null;
						return;
					}

					// add tune parameters on the listviews
					for(int i=0; i<_iTuneHandles.Length; i++)
					{
						ITune.TuningVariable[] variables;
						variables = _iTuneHandles[i].QueryVariables();
						AddVariablesToListView(_iTuneHandles[i], variables);

						lock (_lockPluginOperation) 
						{
							_allTuningHandles.Add(_iTuneHandles[i]);
						}
					}
				}
			}
			catch (Exception)
			{                
			}
		}

		/// <summary>
		/// Revert, and Measure when not executing, are enabled only when the row's variable tracks
		/// an origin. The check uses the bundle's variable as it was queried when the row was
		/// built.
		/// </summary>
		private void AdaptCmdBarToOriginalValueStatus(ListViewItem activeTuningItem)
		{
			TuningBundle
				bundle = activeTuningItem.Tag as TuningBundle;

			if(bundle == null)
			{
				return;
			}

			if(_executing == false)
			{
				if(bundle.tuningInfo.UsingOriginalValue == false)
				{
					cmdBarItemRevert.Enabled = false;
					cmdBarItemMeas.Enabled = false;
				}
				else
				{
					cmdBarItemRevert.Enabled = true;
					cmdBarItemMeas.Enabled = true;
				}
			}
			else
			{
				if(bundle.tuningInfo.UsingOriginalValue == false)
				{
					cmdBarItemRevert.Enabled = false;
				}
				else
				{
					cmdBarItemRevert.Enabled = true;
				}
			}
		}

		// re-construct the internal lists of variables
		private void AddAllVariablesToInternalLists()
		{
			// clear our current lists
			_weldDataListView.Items.Clear();
			_weaveDataListView.Items.Clear();
			_weldDataListViewItems.Clear();
			// add all variables and their handles to our internal lists
			foreach(ITune handle in _allTuningHandles)
			{
				// Every registered handle is queried again, so rows follow the variables each
				// handle reports now; the views show nothing until they are filled again.
				ITune.TuningVariable[] variables = handle.QueryVariables();
				AddVariablesToListView(handle, variables);
			}
		}
		#endregion
		
		// update tunable variables - called by outer API
		public void UpdateTunableVariables()
		{
			// Rebuilds the rows from every handle, then reads fresh values into both lists.
			AddAllVariablesToInternalLists();
			FillListViewWithWeldData();
			FillListViewWithWeaveData();
		}

		// overrides the base class here
		public override void WeldingRobotChangedByDropDown()
		{
			// The lists are rebuilt before the combos are reloaded, because loading a data set
			// fills the views from those lists. Every step was written when it was made, so the
			// previous robot's data sets are marked not loaded and are not saved again.
			AddAllVariablesToInternalLists();
			_weldDataInitialized = false;
			_weaveDataInitialized = false;
			LoadComboBoxes();

			// The base handling runs only after the new robot's data sets are loaded.
			base.WeldingRobotChangedByDropDown();
		}

		// tab view event method
		private void _tabView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Routed through the virtual method so that derived views can change tab handling.
			OnTabSelectedIndexChanged(sender, e);
		}

		// listview item click event method
		protected virtual void weldDataListView_ItemClick(object sender, EventArgs e)
		{
			// The general states come first, so the row's original-value status has the last word.
			UpdateCmdbarEnabledStates();
			// Clicking a row that belongs to no selection leaves only the general states applied.
			if(_weldDataListView.SelectedItem != null)
			{
				ListViewItem activeItem = _weldDataListView.SelectedItem;
				AdaptCmdBarToOriginalValueStatus(activeItem);
			}
		}

		// listview item click event method
		protected virtual void weaveDataListView_ItemClick(object sender, EventArgs e)
		{
			// The general states come first, so the row's original-value status has the last word.
			UpdateCmdbarEnabledStates();
			if(_weaveDataListView.SelectedItem != null)
			{
				ListViewItem activeItem = _weaveDataListView.SelectedItem;
				AdaptCmdBarToOriginalValueStatus(activeItem);
			}
		}

		// menu and command bar events
		protected virtual void cmdBarItemIncrease_Pressed(object sender, System.EventArgs e)
		{
			// Each of the four tuning buttons maps to one TuningMethod in TuneData.
			TuneData(TuningMethod.Increase);
		}

		protected virtual void cmdBarItemDecrease_Pressed(Object sender, EventArgs e)
		{
			TuneData(TuningMethod.Decrease);
		}

		protected virtual void cmdBarItemRevert_Pressed(Object sender, EventArgs e)
		{
			TuneData(TuningMethod.Revert);
		}

		protected virtual void cmdBarItemUpdOrg_Pressed(Object sender, EventArgs e)
		{
			TuneData(TuningMethod.UpdateOrigin);
		}

		protected virtual void cmdBarItemOK_Pressed(Object sender, EventArgs e)
		{
			// we needed this here because this object is called several times while tuning
			// takes place, having checked that we close the object properly, by default
			// we save all variables here
			SaveAllVariables();
			// Closes only after both loaded domains have been written.
			CloseMe();
		}
		#region data selection events
		private void btnSelWeldData_Click(object sender, EventArgs e)
		{
			// The dialog gets the full, unsorted symbol array; SelectDataDialog_Closed reads the
			// choice, and only one dialog is tracked in _selData at a time.
			_selData = new SelectDataDialog(_RDIC_welddata, TuneDataType.Welddata);
			_selData.Text = this.Text;
			_selData.Closed +=new EventHandler(SelectDataDialog_Closed);
			_selData.Size = this.Size;
			_selData.ShowMe(this);
		}

		private void btnSelWeaveData_Click(object sender, EventArgs e)
		{
			_selData = new SelectDataDialog(_RDIC_weavedata, TuneDataType.Weavedata);
			_selData.Text = this.Text;
			_selData.Closed +=new EventHandler(SelectDataDialog_Closed);
			_selData.Size = this.Size;
			_selData.ShowMe(this);
		}

		private void SelectDataDialog_Closed(object sender, EventArgs e)
		{
			// The active tab, not the button that opened the dialog, decides whether the choice
			// becomes the weld or the weave data set.
			RapidSymbol rdic = _selData.SelectedData;
			if (rdic != null)
			{
				switch(_tabView.SelectedIndex)
				{
					case 0:
					{
						NewWeldData(rdic);
						txtBoxWeldData.Text = rdic.Name;
						break;
					}
					case 1:
					{
						NewWeaveData(rdic);
						txtBoxWeaveData.Text = rdic.Name;
						break;
					}
				}
			}
			// Only the dialog is disposed; the chosen symbol stays owned by the symbol array.
			_selData.Dispose();
			_selData = null;
		}
		#endregion
		#region ITacActivation methods
		void ITacActivation.Activate()
		{
			try
			{
				// trigger new activation of frames, named the same way as in the
				// selection lists, but without this would them be the old unchanged

				// The executing view loads no data sets, so it has none to reload.
				if(_executing)
				{
					return;
				}
				// Set before reloading, so NewWeldData skips saving the set that is being
				// reloaded.
				_iTafActivated = true;
				switch(_tabView.SelectedIndex)
				{
					case 0:
					{
						// The same 20-symbol threshold as LoadComboBoxes tells which selector
						// exists.
						if(_RDIC_welddata.Length > 20)
						{
							// The symbol stays in _RDIC_welddata, which disposes it on the next load.
							RapidSymbol rdic = GetRapidSymbol(_RDIC_welddata, txtBoxWeldData.Text);
							NewWeldData(rdic);
						}
						else if(_RDIC_welddata.Length > 0)
						{
							RapidSymbol rdic = comboWeldData.SelectedValue as RapidSymbol;
							if(rdic != null)
							{
								NewWeldData(rdic);
							}
						}
						break;
					}
					case 1:
					{
						if(_RDIC_weavedata.Length > 20)
						{
							// The symbol stays in _RDIC_weavedata, which disposes it on the next load.
							RapidSymbol rdic = GetRapidSymbol(_RDIC_weavedata, txtBoxWeaveData.Text);
							NewWeaveData(rdic);
						}
						else if(_RDIC_weavedata.Length > 0)
						{
							RapidSymbol rdic = comboWeaveData.SelectedValue as RapidSymbol;
							if(rdic != null)
							{
								NewWeaveData(rdic);
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "Activate", ex);
			}
			finally
			{
				// Runs after the early return and after exceptions too, so the flag never stays
				// set.
				_iTafActivated = false;
			}
		}

		void ITacActivation.Deactivate()
		{
		}
		/// <summary>
		/// Returns the first symbol whose name equals symbolName with an exact, case-sensitive
		/// comparison, or null when none matches.
		/// </summary>
		private RapidSymbol GetRapidSymbol(RapidSymbol[] symbols, string symbolName)
		{
			RapidSymbol res = null;
			foreach(RapidSymbol rs in symbols)
			{
				if(rs.Name == symbolName)
				{
					res = rs;
					break;
				}
			}
			return res;
		}
		#endregion
	}
}
