/*
 * Shows and edits six arc-welding tuning increments (weld speed, wirefeed, distance, voltage,
 * control, current) for each arc system in a two-column pendant list. RefreshIncrements reads
 * every system's values through ArcSystemData into per-system IncrBundle arrays, converting speed,
 * wirefeed and distance from SI to the system's units and rounding to two decimals. Activating a
 * row opens a numpad bound to an overlay textbox; on OK the typed text is parsed with en-US rules
 * into the active system's bundle and flagged as modified. SaveData writes back only flagged
 * bundles, converting the three unit-bearing values to SI again. _tmpSystemNo and _activeAwsysunit
 * are shared state deciding which system an edit lands in and which units are shown.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	public class ArcIncrements : TpsControl
	{
		/// <summary>
		/// Row kinds, in the same order the rows are added in InitializeComponent; each row's Tag
		/// holds one of these and every switch dispatches on it.
		/// </summary>
		enum IncrItem
		{
			WeldSpeed,
			Wirefeed,
			Distance,
			Voltage,
			Control,
			Current
		} ;

		private TpsResourceManager _tpsRm = new TpsResourceManager(
							"DRAVEVIO.Robotics.Processes.Arc.Resources.strings",
							TafAssembly.Load("FlexPendantArcTexts.dll"));

		private ArcSystemData _arcSystemData;

		private Awsysunit _activeAwsysunit;
		/// <summary>
		/// One-based number of the system being shown and edited; every bundle access subtracts one
		/// from it.
		/// </summary>
		private int _tmpSystemNo = 1;
		
		private TpsCtrlGroupBox _groupBox;
		private Panel _panel;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView _listView;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem _listViewItem;
		/// <summary>
		/// Row that the open numpad edits; set on activation and read by the close, OK and
		/// GetIncrValue paths.
		/// </summary>
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem _active_listViewItem;
		private TpsCtrlNumPadWrapper _numpad;
		/// <summary>
		/// Overlay textbox placed over the value cell of the active row and used as the numpad
		/// target.
		/// </summary>
		private System.Windows.Forms.TextBox _numpadTextbox;

		/// <summary>
		/// Each bundle array has one entry per arc system, indexed by system number minus one.
		/// </summary>
		private IncrBundle[] _incrWeldspeed;
		private IncrBundle[] _incrWirefeed;
		private IncrBundle[] _incrDistance;
		private IncrBundle[] _incrVoltage;
		private IncrBundle[] _incrControl;
		private IncrBundle[] _incrCurrent;

		private int _nrOfArcSystems = 1;
        /// <summary>
        /// 	<para> Constructor</para>
        /// </summary>
        public ArcIncrements()
		{
			InitializeComponent();
			_arcSystemData = new ArcSystemData();
			// The system count fixes the length of all six arrays, so it must be read before they
			// are allocated.
			_nrOfArcSystems = _arcSystemData.NrOfArcSystems;

			_incrWeldspeed = new IncrBundle[_nrOfArcSystems];
			_incrWirefeed = new IncrBundle[_nrOfArcSystems];
			_incrDistance = new IncrBundle[_nrOfArcSystems];
			_incrVoltage = new IncrBundle[_nrOfArcSystems];
			_incrControl = new IncrBundle[_nrOfArcSystems];
			_incrCurrent = new IncrBundle[_nrOfArcSystems];
			
			// Loads the arrays and fills the list before the control is hosted.
			RefreshIncrements();
		}

		/// <summary>
		/// Used to release arc specific resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			try
			{
				// Guards against a second Dispose; any exception is traced instead of escaping.
				if( !IsDisposed )
				{
					if( disposing)
					{
						if(_arcSystemData != null)
						{
							_arcSystemData.Dispose();
							_arcSystemData = null;
						}

						//Dispose of the _panel object.
						if (_panel != null)
						{
							_panel.Dispose();
							_panel = null;
						}

						//Dispose of the _numpad.
						if (_numpad != null)
						{
							_numpad.Dispose();
							_numpad = null;
						}
					}

				}
				base.Dispose( disposing );
			}
			catch(Exception ex)
			{
				// Failures during disposal are recorded but not rethrown.
				ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", ex);
			}
		}

		#region Dynamic initialization of the Controls
		/// <summary>
		/// The list sits at y = -26 inside a 276-pixel panel while being 301 pixels tall, so its
		/// top 26 pixels are clipped and rows start at the panel's top edge.
		/// </summary>
		private void InitializeComponent()
		{
			this._groupBox = new DRAVEVIO.Robotics.Tps.Controls.TpsCtrlGroupBox();
			this._panel = new System.Windows.Forms.Panel();
			this._listView = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();

			//_groupBox
			this._groupBox.Size = new System.Drawing.Size(360, 315);
			this._groupBox.Text = _tpsRm.GetString("OPT560_AWSET_TXT_TUNINCR");
			this._groupBox.Controls.Add(this._panel);

			//_panel
			this._panel.Size = new System.Drawing.Size(341, 276);
			this._panel.Location = new System.Drawing.Point(10, 30);
			this._panel.Controls.Add(this._listView);

			//_listView
			this._listView.View = System.Windows.Forms.View.Details;
			this._listView.ShowSelection = true;
			this._listView.ShowNumberOfItems = true;
			this._listView.ForeColor= Color.Green;
			this._listView.Size = new System.Drawing.Size(341, 301);
			this._listView.Location = new System.Drawing.Point(0, -26);
			this._listView.ShowNumberOfItems = false;
			this._listView.ItemHeigth = 36;
			this._listView.ItemActivate += new System.EventHandler(this._listView_ItemActivate);

			DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader columnHeader = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
			columnHeader.Width = 200;
			columnHeader.Text = "";
			this._listView.Columns.Add(columnHeader);

			columnHeader = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
			columnHeader.Width = 130;
			columnHeader.Text = "";
			this._listView.Columns.Add(columnHeader);

			//Weldingspeed
			this._listViewItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_tpsRm.GetString("OPT560_AWSET_TXT_WELDINGSPEED"));
			this._listViewItem.SubItems.Add("");
			this._listViewItem.Tag = ArcIncrements.IncrItem.WeldSpeed;
			this._listView.Items.Add(this._listViewItem);

			//Wirefeed
			this._listViewItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_tpsRm.GetString("OPT560_AWSET_TXT_WIREFEED"));
			this._listViewItem.SubItems.Add("");
			this._listViewItem.Tag = ArcIncrements.IncrItem.Wirefeed;
			this._listView.Items.Add(this._listViewItem);
			
			//Distance
			this._listViewItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_tpsRm.GetString("OPT560_AWSET_TXT_DISTANCE"));
			this._listViewItem.SubItems.Add("");
			this._listViewItem.Tag = ArcIncrements.IncrItem.Distance;
			this._listView.Items.Add(this._listViewItem);

			//Voltage
			this._listViewItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_tpsRm.GetString("OPT560_AWSET_TXT_VOLTAGE"));
			this._listViewItem.SubItems.Add("");
			this._listViewItem.Tag = ArcIncrements.IncrItem.Voltage;
			this._listView.Items.Add(this._listViewItem);

			//Control
			this._listViewItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_tpsRm.GetString("OPT560_AWSET_TXT_CONTROL"));
			this._listViewItem.SubItems.Add("");
			this._listViewItem.Tag = ArcIncrements.IncrItem.Control;
			this._listView.Items.Add(this._listViewItem);

			//Current
			this._listViewItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(_tpsRm.GetString("OPT560_AWSET_TXT_CURRENT"));
			this._listViewItem.SubItems.Add("");
			this._listViewItem.Tag = ArcIncrements.IncrItem.Current;
			this._listView.Items.Add(this._listViewItem);

			this._numpadTextbox = new System.Windows.Forms.TextBox();
			this._numpadTextbox.TextAlign = HorizontalAlignment.Left;
			this._numpadTextbox.SendToBack();
			this._numpadTextbox.Font = this._listView.Font;
			this._numpadTextbox.Size = new System.Drawing.Size(this._listView.Columns[1].Width, this._listView.ItemHeigth);
			this._panel.Controls.Add(this._numpadTextbox);

            Controls.Add(this._groupBox);

			BackColor=Color.White;
            Size = new System.Drawing.Size(360, 310);
		}
		#endregion
		
		#region Event handlers

		private void numpad_Open(object sender, System.EventArgs e)
		{
			//Do nothing!!
		}
		private void numpad_Closed(object sender, System.EventArgs e)
		{
			// Only OK commits; any other result puts the stored value and its unit back into the
			// overlay textbox.
			if(_numpad.DialogResult == DialogResult.OK)
			{
				numpad_OkClick();
			}
			else
			{
				//restore the fields to original values
				switch((IncrItem)_active_listViewItem.Tag)
				{
					case IncrItem.WeldSpeed:
						_numpadTextbox.Text = GetIncrValue() + "  " + _activeAwsysunit.velocity_unit;
						break;
					case IncrItem.Wirefeed:
						_numpadTextbox.Text = GetIncrValue() + "  " + _activeAwsysunit.feed_unit;
						break;
					case IncrItem.Distance:
						_numpadTextbox.Text = GetIncrValue() + "  " + _activeAwsysunit.length_unit;
						break;
					case IncrItem.Voltage:
						_numpadTextbox.Text = GetIncrValue() + "  V";
						break;
					case IncrItem.Control:
						_numpadTextbox.Text = GetIncrValue();
						break;
					case IncrItem.Current:
						_numpadTextbox.Text = GetIncrValue() + "  A";
						break;
				}
			}
			// Cleanup runs on both paths: the textbox is hidden, the numpad is detached from the
			// grandparent, unhooked and disposed, and focus returns here.
			_numpadTextbox.SendToBack();
			_numpadTextbox.Visible = false;
			Parent.Parent.Controls.Remove(_numpad);
			_numpad.Closed -= new EventHandler(this.numpad_Closed);
			_numpad.Dispose();
			_numpad = null;
			Focus();
		}

		private void numpad_OkClick()
		{
			string dispUnit = "";
			// en-US parsing means a decimal point is expected whatever the pendant language,
			// matching how GetIncrValue formats.
			NumberFormatInfo numberFormatInfo = new CultureInfo("en-US", false).NumberFormat;

			switch((IncrItem)_active_listViewItem.Tag)
			{
				case IncrItem.WeldSpeed:
					// The value goes only into the bundle of the active system; nothing reaches
					// the controller until SaveData.
					_incrWeldspeed[_tmpSystemNo-1].IncrValue = Convert.ToDouble(_numpad.Target.Text, numberFormatInfo);
					_incrWeldspeed[_tmpSystemNo-1].Modified = true;
					dispUnit = _activeAwsysunit.velocity_unit;
					break;
				case IncrItem.Wirefeed:
					_incrWirefeed[_tmpSystemNo-1].IncrValue = Convert.ToDouble(_numpad.Target.Text, numberFormatInfo);
					_incrWirefeed[_tmpSystemNo-1].Modified = true;
					dispUnit = _activeAwsysunit.feed_unit;
					break;
				case IncrItem.Distance:
					_incrDistance[_tmpSystemNo-1].IncrValue = Convert.ToDouble(_numpad.Target.Text, numberFormatInfo);
					_incrDistance[_tmpSystemNo-1].Modified = true;
					dispUnit = _activeAwsysunit.length_unit;
					break;
				case IncrItem.Voltage:
					_incrVoltage[_tmpSystemNo-1].IncrValue = Convert.ToDouble(_numpad.Target.Text, numberFormatInfo);
					_incrVoltage[_tmpSystemNo-1].Modified = true;
					dispUnit = "V";
					break;
				case IncrItem.Control:
					_incrControl[_tmpSystemNo-1].IncrValue = Convert.ToDouble(_numpad.Target.Text, numberFormatInfo);
					_incrControl[_tmpSystemNo-1].Modified = true;
					dispUnit = "";
					break;
				case IncrItem.Current:
					_incrCurrent[_tmpSystemNo-1].IncrValue = Convert.ToDouble(_numpad.Target.Text, numberFormatInfo);
					_incrCurrent[_tmpSystemNo-1].Modified = true;
					dispUnit = "A";
					break;
			}
			// The cell shows the typed text as entered, not the parsed double, followed by the
			// unit.
			_active_listViewItem.SubItems[1].Text = _numpad.Target.Text + "  " + _arcSystemData.PrettyPrintUnit(dispUnit);
		}

		/// <summary>
		/// Returns the stored increment of the active row for the active system, formatted with the
		/// same en-US rules that numpad_OkClick parses with.
		/// </summary>
		private string GetIncrValue()
		{
			string val = "";
			// Uses en-US so the textbox text can be parsed back by numpad_OkClick without a
			// culture mismatch.
			NumberFormatInfo numberFormatInfo = new CultureInfo("en-US", false).NumberFormat;
			switch((IncrItem)_active_listViewItem.Tag)
			{
				case IncrItem.WeldSpeed:
					val = _incrWeldspeed[_tmpSystemNo-1].IncrValue.ToString(numberFormatInfo);
					break;
				case IncrItem.Wirefeed:
					val = _incrWirefeed[_tmpSystemNo-1].IncrValue.ToString(numberFormatInfo);
					break;
				case IncrItem.Distance:
					val = _incrDistance[_tmpSystemNo-1].IncrValue.ToString(numberFormatInfo);
					break;
				case IncrItem.Voltage:
					val = _incrVoltage[_tmpSystemNo-1].IncrValue.ToString(numberFormatInfo);
					break;
				case IncrItem.Control:
					val = _incrControl[_tmpSystemNo-1].IncrValue.ToString(numberFormatInfo);
					break;
				case IncrItem.Current:
					val = _incrCurrent[_tmpSystemNo-1].IncrValue.ToString(numberFormatInfo);
					break;
			}
			return val;
		}
		#endregion

        /// <summary>
        /// This method is used to store the new increment values to RAPID
        /// </summary>
        /// <returns>System.Windows.Forms.DialogResult One of the system dependent constants.</returns>
        public DialogResult SaveData()
		{
			DialogResult dr = DialogResult.OK;
			ArcSystemData.ConversionUnit convUnit;
			
			try
			{
				// Array index i is zero-based while ArcSystemData system numbers start at 1, hence
				// every i+1.
				for(int i = 0; i <= _nrOfArcSystems-1; i++)
				{
					_activeAwsysunit = _arcSystemData.GetAwSysUnit(i+1);

					if(_incrWeldspeed[i].Modified)
					{
						// Speed, wirefeed and distance are held in display units and converted to
						// SI before writing; voltage, control and current are written unchanged.
						convUnit = _arcSystemData.GetConversionUnit(_activeAwsysunit.velocity_unit);
						_arcSystemData.SetIncrWeldSpeed(i+1, _arcSystemData.ConvertToSI(_incrWeldspeed[i].IncrValue, convUnit));
					}
					if(_incrWirefeed[i].Modified)
					{
						convUnit = _arcSystemData.GetConversionUnit(_activeAwsysunit.feed_unit);
						_arcSystemData.SetIncrWirefeed(i+1, _arcSystemData.ConvertToSI(_incrWirefeed[i].IncrValue, convUnit));
					}
					if(_incrDistance[i].Modified)
					{
						convUnit = _arcSystemData.GetConversionUnit(_activeAwsysunit.length_unit);
						_arcSystemData.SetIncrDistance(i+1, _arcSystemData.ConvertToSI(_incrDistance[i].IncrValue, convUnit));
					}
					if(_incrVoltage[i].Modified)
					{
						_arcSystemData.SetIncrVoltage(i+1, _incrVoltage[i].IncrValue);
					}
					if(_incrControl[i].Modified)
					{
						_arcSystemData.SetIncrControl(i+1, _incrControl[i].IncrValue);
					}
					if(_incrCurrent[i].Modified)
					{
						_arcSystemData.SetIncrCurrent(i+1, _incrCurrent[i].IncrValue);
					}
				}
				// Modified flags are not cleared here; RefreshIncrements is what resets them.
				dr = DialogResult.OK;
			}
			catch(GeneralException)
			{
				// A GeneralException from any write stops the loop and reports Cancel, so systems
				// after the failing one are not written.
				dr = DialogResult.Cancel;
			}
			return dr;
		}
		
		public void RefreshIncrements()
		{
			double ival;
			ArcSystemData.ConversionUnit convUnit;

			try
			{
				// Systems are numbered 1.._nrOfArcSystems; each one's six increments are loaded
				// and their Modified flags cleared.
				for(int i=1; i<=_nrOfArcSystems; i++)
				{
					_tmpSystemNo = i;
					_activeAwsysunit = _arcSystemData.GetAwSysUnit(_tmpSystemNo);

					ival = _arcSystemData.GetIncrWeldSpeed(i);
					convUnit = _arcSystemData.GetConversionUnit(_activeAwsysunit.velocity_unit);
					// decimal.Round uses banker's rounding, so a converted 2.345 becomes 2.34 and
					// 2.355 becomes 2.36.
					ival = (double)decimal.Round((decimal)_arcSystemData.ConvertFromSI(ival, convUnit), 2);
					_incrWeldspeed[i-1].IncrValue = ival;
					_incrWeldspeed[i-1].Modified = false;

					ival = _arcSystemData.GetIncrWirefeed(i);
					convUnit = _arcSystemData.GetConversionUnit(_activeAwsysunit.feed_unit);
					ival = (double)decimal.Round((decimal)_arcSystemData.ConvertFromSI(ival, convUnit), 2);
					_incrWirefeed[i-1].IncrValue = ival;
					_incrWirefeed[i-1].Modified = false;

					ival = _arcSystemData.GetIncrDistance(i);
					// A stored SI distance of 3.0 or more is shown as 2.9, the same ceiling the
					// numpad imposes on distance entry.
					if(ival >= 3.0)
					{
						ival = 2.9;
					}
					convUnit = _arcSystemData.GetConversionUnit(_activeAwsysunit.length_unit);
					ival = (double)decimal.Round((decimal)_arcSystemData.ConvertFromSI(ival, convUnit), 2);
					_incrDistance[i-1].IncrValue = ival;
					_incrDistance[i-1].Modified = false;

					ival = _arcSystemData.GetIncrVoltage(i);
					_incrVoltage[i-1].IncrValue = ival;
					_incrVoltage[i-1].Modified = false;

					ival = _arcSystemData.GetIncrControl(i);
					_incrControl[i-1].IncrValue = ival;
					_incrControl[i-1].Modified = false;

					ival = _arcSystemData.GetIncrCurrent(i);
					_incrCurrent[i-1].IncrValue = ival;
					_incrCurrent[i-1].Modified = false;
				
					// After each system is loaded the selected system becomes the active one and
					// is displayed, leaving the selected system active when the loop ends.
					_tmpSystemNo = _arcSystemData.GetSelectedSystem();
					DisplayIncrements(_tmpSystemNo);
				}
			}
			catch(GeneralException)
			{
				// The constructor refreshes before the control is hosted; the box then has no owner.
				GTPUMessageBox.Show(Parent != null ? Parent.Parent : null, null,
									_tpsRm.GetString("OPT560_AWMAN_TXT_ERR_READINCRVAR"),
									_tpsRm.GetString("OPT560_AWDSK_TXT_PICINCR"),
									System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK);
			}
		}
		
        /// <summary>
        /// Makes systemNr the active system and writes its six values into the rows by index 0-5,
        /// matching the order they were added. Values use the current culture's ToString, unlike
        /// the en-US text used while editing.
        /// </summary>
        public void DisplayIncrements(int systemNr)
		{
			_tmpSystemNo = systemNr;

			_activeAwsysunit = _arcSystemData.GetAwSysUnit(systemNr);
			
			_listView.Items[0].SubItems[1].Text = _incrWeldspeed[systemNr-1].IncrValue.ToString() + "  " + _arcSystemData.PrettyPrintUnit(_activeAwsysunit.velocity_unit);
			_listView.Items[1].SubItems[1].Text = _incrWirefeed[systemNr-1].IncrValue.ToString() + "  " + _arcSystemData.PrettyPrintUnit(_activeAwsysunit.feed_unit);
			_listView.Items[2].SubItems[1].Text = _incrDistance[systemNr-1].IncrValue.ToString() + "  " + _arcSystemData.PrettyPrintUnit(_activeAwsysunit.length_unit);
			_listView.Items[3].SubItems[1].Text = _incrVoltage[systemNr-1].IncrValue.ToString() + "  V";
			_listView.Items[4].SubItems[1].Text = _incrControl[systemNr-1].IncrValue.ToString();
			_listView.Items[5].SubItems[1].Text = _incrCurrent[systemNr-1].IncrValue.ToString() + "  A";
		}
		
		private void _listView_ItemActivate(object sender, EventArgs e)
		{
			// Any numpad still open from an earlier activation is removed and disposed before a
			// new one is made.
			_active_listViewItem = _listView.SelectedItem;
			//el dispose av den förra niumpaden
			if(_numpad != null)
			{
				Parent.Parent.Controls.Remove(_numpad);
				_numpad.Closed -= new EventHandler(this.numpad_Closed);
				_numpad.Dispose();
				_numpad = null;
			}
			//Create a new instance of the numpad.
			_numpad = new TpsCtrlNumPadWrapper();
			_numpad.Closed += new EventHandler(this.numpad_Closed);
			
			// X is the first column width plus 6 (206); Y subtracts 26 to undo the list's offset
			// inside the panel.
			_numpadTextbox.Location = new Point(_listView.Columns[0].Width+6, _active_listViewItem.Bounds.Top-26);
			_numpadTextbox.Text = GetIncrValue();
			_numpad.Target = _numpadTextbox;
			// The numpad is hosted two levels up so it can cover more than this control's area.
			Parent.Parent.Controls.Add(_numpad);
			
			if((IncrItem)_active_listViewItem.Tag == IncrItem.Distance)
			{
				// Distance entry is limited to 0 through 2.9 in SI, converted to the system's
				// length unit.
				double max = 2.9;
				ArcSystemData.ConversionUnit convUnit = 
								_arcSystemData.GetConversionUnit(_activeAwsysunit.length_unit); 
				_numpad.Max = _arcSystemData.ConvertFromSI(max, convUnit);
				_numpad.Min = 0.0;
				_numpad.DisplayLimits = true;
			}
			else
			{
				_numpad.DisplayLimits = false;
			}
			_numpad.BringToFront();
			_numpad.Show();
			// The textbox is brought forward after the numpad is shown so it stays visible over
			// the list row.
			_numpadTextbox.BringToFront();
			_numpadTextbox.Show();
			_numpadTextbox.SelectAll();
			_numpadTextbox.Focus();
		}

           internal void WeldingRobotChanged()
		{
			// A robot change reloads every system's increments and clears unsaved edits.
			RefreshIncrements();
		}

	}
}
