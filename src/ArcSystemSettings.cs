/*
 * Shows a group box where the user picks one of up to three arc systems, each row being a radio
 * button with the system name and a unit label beneath it. The constructor reads the system count
 * before building the controls, because the layout hides unused rows, and then loads the current
 * selection and names from ArcSystemData. Checking a button raises CurrentSystemChanged with the
 * chosen number, and SaveData writes the checked number back. A parent calls RefreshSelectSystem
 * again through WeldingRobotChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Processes.Arc 
{
	/// <summary>
	/// ArcSystemSettings summary
	/// </summary>
	public class ArcSystemSettings : TpsControl
	{
	
		#region Private fields

		private ArcSystemData                    _arcSystemData;
        private TpsResourceManager               _tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));

		// Controls
		int _currentSelectedSystem = 1;
		/// <summary>
		/// Number of configured systems. Rows numbered above it are hidden, so a value of 2 hides
		/// only the third row and 0 hides all three.
		/// </summary>
		int _nrOfArcSystems = 1;
		private DRAVEVIO.Robotics.Tps.Controls.TpsCtrlGroupBox _groupBox;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton radioBtnSel1;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton radioBtnSel2;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton radioBtnSel3;
		private System.Windows.Forms.Label lblSelAwSys;
		private System.Windows.Forms.Label lblSys1Unit;
		private System.Windows.Forms.Label lblSys2Unit;
		private System.Windows.Forms.Label lblSys3Unit;
		private System.Windows.Forms.Label lblSys1UnitVal;
		private System.Windows.Forms.Label lblSys2UnitVal;
		private System.Windows.Forms.Label lblSys3UnitVal;
		#endregion

		#region Public Event

		public event EventHandler CurrentSystemChanged;

		#endregion
		
		#region Public methods

		/// <summary>
		/// Construtor
		/// </summary>
		public ArcSystemSettings()
		{
			_arcSystemData = new ArcSystemData();

			// Must be set before InitializeComponent, which reads it to decide which rows are
			// visible.
			_nrOfArcSystems = _arcSystemData.NrOfArcSystems;

			InitializeComponent();

			// No handler can be attached to CurrentSystemChanged during construction, so
			// subscribers added later never see this initial selection as an event.
			RefreshSelectSystem();
		}

		protected virtual void OnCurrentSystemChanged(EventArgs e)
		{
			// The args passed in are a CurrentSystemChangedEvent created by the CheckedChanged
			// handlers below.
			if(CurrentSystemChanged != null)
				CurrentSystemChanged(this, e);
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
						// Releases the owned ArcSystemData only once; any exception during
						// disposal is traced and swallowed instead of rethrown.
						if(_arcSystemData != null)
						{
							_arcSystemData.Dispose();
							_arcSystemData = null;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblSys3UnitVal = new System.Windows.Forms.Label();
			this.lblSys2UnitVal = new System.Windows.Forms.Label();
			this.lblSys1UnitVal = new System.Windows.Forms.Label();
			this.lblSys3Unit = new System.Windows.Forms.Label();
			this.lblSys2Unit = new System.Windows.Forms.Label();
			this.lblSys1Unit = new System.Windows.Forms.Label();
			this.radioBtnSel3 = new DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton();
			this.radioBtnSel2 = new DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton();
			this.radioBtnSel1 = new DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton();
			this.lblSelAwSys = new System.Windows.Forms.Label();
			this._groupBox = new DRAVEVIO.Robotics.Tps.Controls.TpsCtrlGroupBox();
			// 
			// _groupBox
			// 
			this._groupBox.Size=new System.Drawing.Size(270, 315);
			this._groupBox.Text=_tpsRm.GetString("OPT560_AWSET_TXT_SYSSET");
			this._groupBox.Controls.Add(this.radioBtnSel1);	
			this._groupBox.Controls.Add(this.lblSys1Unit);	
			this._groupBox.Controls.Add(this.lblSys1UnitVal);	
			this._groupBox.Controls.Add(this.radioBtnSel2);	
			this._groupBox.Controls.Add(this.lblSys2Unit);	
			this._groupBox.Controls.Add(this.lblSys2UnitVal);	
			this._groupBox.Controls.Add(this.radioBtnSel3);	
			this._groupBox.Controls.Add(this.lblSys3Unit);	
			this._groupBox.Controls.Add(this.lblSys3UnitVal);	

			if (_nrOfArcSystems < 1)
			{
				this.radioBtnSel1.Visible = false;	
				this.lblSys1Unit.Visible = false;	
				this.lblSys1UnitVal.Visible = false;	
			}
			if (_nrOfArcSystems < 2)
			{
				this.radioBtnSel2.Visible = false;	
				this.lblSys2Unit.Visible = false;	
				this.lblSys2UnitVal.Visible = false;	
			}
			if (_nrOfArcSystems < 3)
			{
				this.radioBtnSel3.Visible = false;	
				this.lblSys3Unit.Visible = false;	
				this.lblSys3UnitVal.Visible = false;	
			}

			this._groupBox.Controls.Add(this.lblSelAwSys);	

			this.lblSelAwSys.Font = TpsFont.Font11;
			this.lblSelAwSys.Location = new System.Drawing.Point(20, 25);
			this.lblSelAwSys.Size = new System.Drawing.Size(240, 20);
			this.lblSelAwSys.Text = _tpsRm.GetString("OPT560_AWMAN_TXT_SELAWSYS"); 


			this.radioBtnSel1.Font = TpsFont.Font14;
			this.radioBtnSel1.Location = new System.Drawing.Point(20, 60);
			this.radioBtnSel1.Size = new System.Drawing.Size(230, 30);
			this.radioBtnSel1.Text = "";
			radioBtnSel1.Checked = false;
			this.radioBtnSel1.CheckedChanged += new System.EventHandler(this.radioBtnSel1_CheckedChanged);

			this.radioBtnSel2.Font = TpsFont.Font14;
			this.radioBtnSel2.Location = new System.Drawing.Point(20, 120);
			this.radioBtnSel2.Size = new System.Drawing.Size(230, 30);
			this.radioBtnSel2.Text = "";
			radioBtnSel2.Checked = false;
			this.radioBtnSel2.CheckedChanged += new System.EventHandler(this.radioBtnSel2_CheckedChanged);

			this.radioBtnSel3.Font = TpsFont.Font14;
			this.radioBtnSel3.Location = new System.Drawing.Point(20, 180);
			this.radioBtnSel3.Size = new System.Drawing.Size(230, 30);
			this.radioBtnSel3.Text = "";
			radioBtnSel3.Checked = false;
			this.radioBtnSel3.CheckedChanged += new System.EventHandler(this.radioBtnSel3_CheckedChanged);

			this.lblSys1Unit.Font = TpsFont.Font11b;
			this.lblSys1Unit.Location = new System.Drawing.Point(40, 90);
			this.lblSys1Unit.Size = new System.Drawing.Size(70, 32);
			this.lblSys1Unit.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDUNIT")+":"; 

			this.lblSys2Unit.Font = TpsFont.Font11b;
			this.lblSys2Unit.Location = new System.Drawing.Point(40, 150);
			this.lblSys2Unit.Size = new System.Drawing.Size(70, 32);
			this.lblSys2Unit.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDUNIT")+":"; 

			this.lblSys3Unit.Font = TpsFont.Font11b;
			this.lblSys3Unit.Location = new System.Drawing.Point(40, 210);
			this.lblSys3Unit.Size = new System.Drawing.Size(70, 32);
			this.lblSys3Unit.Text = _tpsRm.GetString("OPT560_AWTUN_TXT_CMNHDUNIT")+":"; 

			this.lblSys1UnitVal.Font = TpsFont.Font11b;
			this.lblSys1UnitVal.ForeColor = System.Drawing.Color.Blue;
			this.lblSys1UnitVal.Location = new System.Drawing.Point(120, 90);
			this.lblSys1UnitVal.Size = new System.Drawing.Size(140, 32);
			this.lblSys1UnitVal.Text = "";

			this.lblSys2UnitVal.Font = TpsFont.Font11b;
			this.lblSys2UnitVal.ForeColor = System.Drawing.Color.Blue;
			this.lblSys2UnitVal.Location = new System.Drawing.Point(120, 150);
			this.lblSys2UnitVal.Size = new System.Drawing.Size(140, 32);
			this.lblSys2UnitVal.Text = "";

			this.lblSys3UnitVal.Font = TpsFont.Font11b;
			this.lblSys3UnitVal.ForeColor = System.Drawing.Color.Blue;
			this.lblSys3UnitVal.Location = new System.Drawing.Point(120, 210);
			this.lblSys3UnitVal.Size = new System.Drawing.Size(140, 32);
			this.lblSys3UnitVal.Text = "";


			this.BackColor = System.Drawing.Color.White;
			this.Size=new System.Drawing.Size(270, 310);
			this.Controls.Add(this._groupBox);
		}
		#endregion

		public DialogResult SaveData()
		{
			DialogResult dr = DialogResult.OK;
			try
			{
				// Only the first checked button is written. If none is checked, nothing is written
				// and the result stays OK.
				if (radioBtnSel1.Checked)
					_arcSystemData.SetSelectedSystem(1);
				else if (radioBtnSel2.Checked)
					_arcSystemData.SetSelectedSystem(2);
				else if (radioBtnSel3.Checked)
					_arcSystemData.SetSelectedSystem(3);

				dr = DialogResult.OK;
			}
			catch(GeneralException)
			{
				// A write failure returns Cancel so the caller keeps the dialog open, and the
				// warning is shown over the grandparent control.
				dr = DialogResult.Cancel;
				GTPUMessageBox.Show(
					Parent.Parent,
					null,
					_tpsRm.GetString("OPT560_AWMAN_TXT_ERR_WRITESELSYS"),
					_tpsRm.GetString("OPT560_COMMON_TXT_WARNING"), 
					System.Windows.Forms.MessageBoxIcon.Error,
					System.Windows.Forms.MessageBoxButtons.OK);
			}

			return dr;
		}
		
		public void RefreshSelectSystem()
		{
			_currentSelectedSystem = _arcSystemData.GetSelectedSystem();
			// A stored value outside 1 to 3 leaves the buttons as they were.
			switch(_currentSelectedSystem)
			{
				case 1:
						radioBtnSel1.Checked = true;
						radioBtnSel2.Checked = false;
						radioBtnSel3.Checked = false;
					break;
				case 2:
						radioBtnSel2.Checked = true;
						radioBtnSel1.Checked = false;
						radioBtnSel3.Checked = false;
					break;
				case 3:
						radioBtnSel3.Checked = true;
						radioBtnSel1.Checked = false;
						radioBtnSel2.Checked = false;
					break;
				default:
					break;
			}

			// Read the name of the arc systems:
			this.radioBtnSel1.Text = _arcSystemData.GetAwSysUnit(1).system_name;
			// Names are read for all three systems even when their rows are hidden.
			this.radioBtnSel2.Text = _arcSystemData.GetAwSysUnit(2).system_name;
			this.radioBtnSel3.Text = _arcSystemData.GetAwSysUnit(3).system_name;

			this.lblSys1UnitVal.Text = _arcSystemData.GetAwSysUnit(1).name;
			this.lblSys2UnitVal.Text = _arcSystemData.GetAwSysUnit(2).name;
			this.lblSys3UnitVal.Text = _arcSystemData.GetAwSysUnit(3).name;
		}

		#endregion

		#region Event handling
		
		private void radioBtnSel1_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged also fires when a button is cleared, so only the newly checked button
			// raises the event.
			if (this.radioBtnSel1.Checked)			
			{
				OnCurrentSystemChanged(new CurrentSystemChangedEvent(1));
			}
		}

		private void radioBtnSel2_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioBtnSel2.Checked)			
			{
				OnCurrentSystemChanged(new CurrentSystemChangedEvent(2));
			}
		}

		private void radioBtnSel3_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioBtnSel3.Checked)			
			{
				OnCurrentSystemChanged(new CurrentSystemChangedEvent(3));
			}
		}

		#endregion

		internal void WeldingRobotChanged()
		{
			// Reloads the selection and the names after the active welding robot changes.
			this.RefreshSelectSystem();
		}
	}
}
