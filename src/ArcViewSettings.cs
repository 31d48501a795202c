/*
 * Builds the arc settings dialog, placing an ArcIncrements panel beside an ArcSystemSettings
 * selector and wiring selection changes so the increments panel shows the newly chosen system. On
 * construction it subscribes to the controller's operating mode changes, then sets the blocking
 * flags. When the multi-robot arc option is present, it also shows the active welding robot name.
 * OK saves both panels and closes only when both report OK, while Cancel closes without saving.
 * Dispose removes the mode subscription and releases the three owned helpers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Processes.Arc 
{
	/// <summary>
	/// ArcViewSettings
	/// </summary>
	public class ArcViewSettings : ArcCtrlMasterDlg
	{
		
		#region Members
		private TpsResourceManager _tpsRM;
		private ArcIncrements _arcIncrements;
		private ArcSystemSettings _arcSystemSettings;
		private ArcSystemData    _arcSystemData;
		private DRAVEVIO.Robotics.Controllers.Controller _controller;
		private bool _mArc;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu _mainMenu; 
		#endregion

		#region Public methods
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="controller"></param>
		public ArcViewSettings(Controller controller)
		{
			_tpsRM = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));
			_arcSystemData = new ArcSystemData();
			_controller               = controller;
			// Removed again in Dispose. Removing it with a new delegate works because delegates
			// compare equal by target and method.
			_controller.OperatingModeChanged  += new OperatingModeChangedEventHandler(_controller_OperatingModeChange);

			InitializeComponent();
			// Both calls swallow GeneralException, so a failed read leaves the block flags and the
			// robot name unset.
			CheckBlockingStatus();
			PrintWeldingRobotName();
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if(!IsDisposed)
				{
					if(disposing)
					{
						_controller.OperatingModeChanged  -= new OperatingModeChangedEventHandler(_controller_OperatingModeChange);

						if(_arcSystemData != null)
						{
							_arcSystemData.Dispose();
							_arcSystemData = null;
						}
						if(_arcIncrements !=null)
						{
							_arcIncrements.Dispose();
							_arcIncrements = null;
						}
						if(_arcSystemSettings !=null)
						{
							_arcSystemSettings.Dispose();
							_arcSystemSettings = null;
						}	
					}
				}
				base.Dispose(disposing);
			}
			catch(Exception exception)
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", exception);
			}

		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// _arcIncrements
			//
			_arcIncrements  = new ArcIncrements();
			this._arcIncrements.Size = new System.Drawing.Size(360, 315);
			this._arcIncrements.Location  = new Point(2,0);
			//
			// Arc system change
			//
			_arcSystemSettings  = new ArcSystemSettings();
			this._arcSystemSettings.Size = new System.Drawing.Size(270, 315);
			this._arcSystemSettings.Location  = new Point(364,0);
			_arcSystemSettings.CurrentSystemChanged  += new EventHandler(_arcSystemSettings_CurrentSystemChanged);

			// main menu
			this._mainMenu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
			this.Menu  = _mainMenu;

			this.ActionItemEnabled  = true;
			this.ActionItem.Text = _tpsRM.GetString("COMMON_TXT_OK");
			this.CancelItemEnabled  = true;
			this.CancelItem.Text = _tpsRM.GetString("COMMON_TXT_CANCEL");
			// 
			// ArcViewSettings
			// 
			MainPanel.Controls.Add(_arcIncrements);
			MainPanel.Controls.Add(_arcSystemSettings);
		
			this.Text = _tpsRM.GetString("OPT560_AWSET_TXT_CAPTION");
			this.Size = new System.Drawing.Size(640, 390);
		}
		#endregion
	
		#region Control's Event Handlers

		protected override void ActionItem_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Both panels are saved even if the first one fails, and the dialog stays open
				// unless both return OK. A GeneralException from either is swallowed, and the
				// cursor is still restored.
				DialogResult dr1 = _arcSystemSettings.SaveData(); 
				DialogResult dr2 = _arcIncrements.SaveData(); 
				if( dr1 == DialogResult.OK  && dr2 == DialogResult.OK)
					CloseMe();

			}
			catch(GeneralException)
			{}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		
		protected override void CancelItem_Click(object sender, EventArgs e)
		{
			CloseMe();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Check Blocking status
		/// </summary>
		private void CheckBlockingStatus()
		{
			try
			{
				// In Auto mode with Autoinhib_on false, all blocking is cleared whatever the
				// stored settings say. In any other mode, or when Autoinhib_on is true, the four
				// flags come from ArcSystemData, so in Manual mode the stored flags always apply.
				if(_controller.OperatingMode == ControllerOperatingMode.Auto && _arcSystemData.Autoinhib_on == false)
				{
					BlockWelding  = false;
					BlockWeaving  = false;
					BlockTracking  = false;
					BlockAll  = false;
				}
				else
				{
					BlockWelding  = _arcSystemData.GetBlockWelding();
					BlockWeaving  = _arcSystemData.GetBlockWeaving();
					BlockTracking  = _arcSystemData.GetBlockTracking();
					this.BlockAll  = _arcSystemData.GetBlockAll();
				}
			}
			catch(GeneralException)
			{}
		}

		/// <summary>
		/// Print actual name of selected welding robot if MultiMove is present, otherwise nothing is presented at all.
		/// </summary>
		private void PrintWeldingRobotName()
		{
			try
			{
				_mArc = _arcSystemData.MrsArcOptionInstalled();
				
				// Without the option, WeldingRobot is left untouched.
				if (_mArc == true)
				{
					WeldingRobot = _arcSystemData.ActiveWeldRobotName;
				}
				
			}
			catch(GeneralException)
			{}
		}

		#endregion Methods

		#region Event Handlers

		/// <summary>
		/// Controal mode change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="mode"></param>
		private void _controller_OperatingModeChange(object sender, OperatingModeChangedEventArgs mode) 
		{
			// Invoke marshals the blocking check onto the dialog's thread and waits for it to
			// finish.
			this.Invoke(new EventHandler(InvokeOpModeChange), new Object[] { sender, mode } );
		}
		private void InvokeOpModeChange(object sender, EventArgs e)
		{
			CheckBlockingStatus();
		}
		
		private void _arcSystemSettings_CurrentSystemChanged(object sender, EventArgs e)
		{
			try
			{
				// If the args are not a CurrentSystemChangedEvent, the cast yields null and the
				// resulting exception is passed to HandleException.
				CurrentSystemChangedEvent EventInfo = e as CurrentSystemChangedEvent;

				_arcIncrements.DisplayIncrements(EventInfo.NewSystem);
			} 
			catch(Exception exception)
			{
				ExceptionHelp.HandleException(this, "_arcSystemSettings_CurrentSystemChanged", exception);
			}
		}
		
		public override void WeldingRobotChangedByDropDown()
		{
			// Both child panels reload their data for the new robot before the base class handles
			// the change.
			this._arcIncrements.WeldingRobotChanged();
			this._arcSystemSettings.WeldingRobotChanged();

			base.WeldingRobotChangedByDropDown();
		}

		#endregion Event Handlers

	}
}
