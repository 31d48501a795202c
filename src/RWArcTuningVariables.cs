using System;
using System.Collections;
using System.Text;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Processes;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Taf.Base;

/* ---------------------------------------------
 * Namespace
 * ---------------------------------------------*/
namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
	/// Represents the arc tuning variables that are associated with
	/// the RobotWare product.
	/// </summary>
	class RWArcTuningVariables: ITune
	{
		#region Private attributes
		/// <summary>
		/// The resource manager for the strings.dll.
		/// </summary>
		private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRm;

		/// <summary>
		/// The connected controller.
		/// </summary>
		private Controller _controller;

		/// <summary>
		/// Contains methods for the handling of the different masking rules.
		/// </summary>
		private ArcMasking _arcMasking;

		/// <summary>
		/// Contains handling of the different arc system files.
		///  </summary>
		private ArcSystemData _arcSystemData;

		/// <summary>
		/// Contains methods for the parsing and conversion of different rapid variables.
		/// </summary>
		private ArcDclWrapper _arcDclWrapper;

		/// <summary>
		/// Array that contains the tuning variables.
		/// </summary>
		private ITune.TuningVariable[] _rwArcTuningVars;

		/// <summary>
		/// Collection for the current active tuning variables and their values.
		/// </summary>
		private Hashtable _htVariables;

		/// <summary>
		/// The rapid data that welddata will be written to at execution.
		/// </summary>
		private RapidData _rdInternalWeld_R;

		/// <summary>
		/// The rapid data that weavedata will be written to at execution.
		/// </summary>
		private RapidData _rdInternalWeave_R;

		/// <summary>
		/// The rapid data that welddata will be written to at stand still.
		/// </summary>
		private RapidData _rdInternalWeld_W;

		/// <summary>
		/// The rapid data that weavedata will be written to at stand still.
		/// </summary>
		private RapidData _rdInternalWeave_W;

		/// <summary>
		/// The rapid data that welddata will be written to when weld_segment is used.
		/// </summary>
		private RapidData _rdCurrentWelddata;

		/// <summary>
		/// The rapid data that weavedata will be written to when weld_segment is used.
		/// </summary>
		private RapidData _rdCurrentWeavedata;

		/// <summary>
		/// Determine if the program pointer is on the InternalWeldPos.
		/// </summary>
		private bool _executing;

		/// <summary>
		/// Determine if the welding voltage should be displayed.
		/// </summary>
		private bool _displayVoltage;

		/// <summary>
		/// Determine if the wirefeed should be displayed.
		/// </summary>
		private bool _displayWirefeed;

		/// <summary>
		/// Determine if the control should be displayed.
		/// </summary>
		private bool _displayControl;

		/// <summary>
		/// Determine if the current should be displayed.
		/// </summary>
		private bool _displayCurrent;

		/// <summary>
		/// Determine if the welding voltage for the communication should be displayed.
		/// </summary>
		private bool _displayVoltage2;

		/// <summary>
		/// Determine if the wirefeed for the second communication should be displayed.
		/// </summary>
		private bool _displayWirefeed2;

		/// <summary>
		/// Determine if the control for the second communication should be displayed.
		/// </summary>
		private bool _displayControl2;

		/// <summary>
		/// The length unit.
		/// </summary>
		private string _lengthUnit = string.Empty;

		/// <summary>
		/// The feed unit.
		///  </summary>
		private string _feedUnit = string.Empty;

		/// <summary>
		/// The velocity unit.
		///  </summary>
		private string _velocityUnit = string.Empty;

		/// <summary>
		/// The voltage unit.
		///  </summary>
		private string _voltageUnit = "V";

		/// <summary>
		/// The control unit.
		///  </summary>
		private string _controlUnit = "";

		/// <summary>
		/// The current unit.
		///  </summary>
		private string _currentUnit = "A";

		/// <summary>
		/// The increment for the weld speed.
		/// </summary>
		private double _incrWeldSpeed;

		/// <summary>
		/// The increment for the wirefeed.
		/// </summary>
		private double _incrWirefeed;

		/// <summary>
		/// The increment for the length.
		/// </summary>
		private double _incrDistance;

		/// <summary>
		/// The increment for the voltage.
		/// </summary>
		private double _incrVoltage;

		/// <summary>
		/// The increment for the control.
		/// </summary>
		private double _incrControl;

		/// <summary>
		/// The increment for the current.
		/// </summary>
		private double _incrCurrent;

		/// <summary>
		/// Storage for all welddata.
		/// </summary>
		private WeldData _weldData;

		/// <summary>
		/// Storage for all weavedata.
		/// </summary>
		private WeaveData _weaveData;

		/// <summary>
		/// Storage for welddata read from the controller.
		/// </summary>
		private string _strWelddata = string.Empty;

		/// <summary>
		/// Storage for weavedata read from the controller.
		/// </summary>
		private string _strWeavedata = string.Empty;
		#endregion Private attributes

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public RWArcTuningVariables()
		{
			// Load the resource manager
			_tpsRm = new TpsResourceManager("DRAVEVIO.Robotics.Processes.Arc.Resources.strings", TafAssembly.Load("FlexPendantArcTexts.dll"));
			_controller = new Controller();
			_arcMasking = new ArcMasking();
			_arcDclWrapper = new ArcDclWrapper();
			_arcSystemData = new ArcSystemData();
			_htVariables = new Hashtable();

			// Get the rapid data for the internal welddata
			_rdInternalWeld_W = _controller.Rapid.GetRapidData("InternalWeld_W");
			_rdInternalWeave_W = _controller.Rapid.GetRapidData("InternalWeave_W");

			_weldData = new WeldData();
			_weaveData = new WeaveData();

			// GetUnits has to run before GetIncrements, which converts using the unit strings.
			// UpdateRelations sets the display flags that QueryVariables reads.
			GetUnits();
			GetIncrements();
			UpdateRelations();
		}
		#endregion Constructors

		#region Destructor
		/// <summary>
		/// Destructor.
		/// </summary>
		public override void Dispose()
		{
			// The RapidData handles are released before the controller that produced them. Any
			// exception is traced and swallowed, so fields after the failing one may stay set.
			try
			{
				if (_arcMasking != null)
				{
					_arcMasking.Dispose();
					_arcMasking = null;
				}
				if (_arcDclWrapper != null)
				{
					_arcDclWrapper.Dispose();
					_arcDclWrapper = null;
				}
				if (_arcSystemData != null)
				{
					_arcSystemData.Dispose();
					_arcSystemData = null;
				}
				if (_htVariables != null)
				{
					// The Hashtable is only dropped, not cleared. Arrays already returned by
					// QueryVariables keep their objects.
					_htVariables = null;
				}
				if (_rdInternalWeave_R != null)
				{
					_rdInternalWeave_R.Dispose();
					_rdInternalWeave_R = null;
				}
				if (_rdInternalWeave_W != null)
				{
					_rdInternalWeave_W.Dispose();
					_rdInternalWeave_W = null;
				}
				if (_rdInternalWeld_R != null)
				{
					_rdInternalWeld_R.Dispose();
					_rdInternalWeld_R = null;
				}
				if (_rdInternalWeld_W != null)
				{
					_rdInternalWeld_W.Dispose();
					_rdInternalWeld_W = null;
				}
				if (_rdCurrentWelddata != null)
				{
					_rdCurrentWelddata.Dispose();
					_rdCurrentWelddata = null;
				}
				if (_rdCurrentWeavedata != null)
				{
					_rdCurrentWeavedata.Dispose();
					_rdCurrentWeavedata = null;
				}
				if (_controller != null)
				{
					_controller.Dispose();
					_controller = null;
				}
			}
			catch (Exception exc)
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", exc);
			}
		}
		#endregion

		#region Overridden
		/// <summary>
		/// Returns the available tuning variables.
		/// </summary>
		public override ITune.TuningVariable[] QueryVariables()
		{
			// The table is rebuilt from scratch on every query because Hashtable.Add throws on a
			// duplicate key. A second query without this clear would fail on the first variable.
			_htVariables.Clear();
			ITune.TuningVariable tuningVar;
			if (_displayVoltage)
			{
				tuningVar = new ITune.TuningVariable();
				tuningVar.Name = "weld_voltage";
				tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WELDVOLT");
				tuningVar.Unit = _voltageUnit;
				tuningVar.Increment = _incrVoltage;
				tuningVar.Domain = ITune.TuningDomain.WeldTuning;
				tuningVar.AvailableOffLine = true;
				tuningVar.UsingOriginalValue = true;
				tuningVar.Enabled = true;
				_htVariables.Add(tuningVar.Name, tuningVar);
			}
			if (_displayWirefeed)
			{
				tuningVar = new ITune.TuningVariable();
				tuningVar.Name = "weld_wirefeed";
				tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WELDWFEED");
				tuningVar.Unit = _feedUnit;
				tuningVar.Increment = _incrWirefeed;
				tuningVar.Domain = ITune.TuningDomain.WeldTuning;
				tuningVar.AvailableOffLine = true;
				tuningVar.UsingOriginalValue = true;
				tuningVar.Enabled = true;
				_htVariables.Add(tuningVar.Name, tuningVar);
			}

			// Weld speed and the three weave variables are added without a masking check, so they
			// are always present. PrepareAllWelddata and PrepareAllWeavedata index them without
			// ContainsKey and depend on this.
			tuningVar = new ITune.TuningVariable();
			tuningVar.Name = "weld_speed";
			tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WELDSPEED");
			tuningVar.Unit = _velocityUnit;
			tuningVar.Increment = _incrWeldSpeed;
			tuningVar.Domain = ITune.TuningDomain.WeldTuning;
			tuningVar.AvailableOffLine = true;
			tuningVar.UsingOriginalValue = true;
			tuningVar.Enabled = true;
			_htVariables.Add(tuningVar.Name, tuningVar);

			if (_displayControl)
			{
				tuningVar = new ITune.TuningVariable();
				tuningVar.Name = "weld_control";
				tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_CONTROL");
				tuningVar.Unit = _controlUnit;
				tuningVar.Increment = _incrControl;
				tuningVar.Domain = ITune.TuningDomain.WeldTuning;
				tuningVar.AvailableOffLine = true;
				tuningVar.UsingOriginalValue = true;
				tuningVar.Enabled = true;
				_htVariables.Add(tuningVar.Name, tuningVar);
			}
			if (_displayCurrent)
			{
				tuningVar = new ITune.TuningVariable();
				tuningVar.Name = "weld_current";
				tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_CURRENT");
				tuningVar.Unit = _currentUnit;
				tuningVar.Increment = _incrCurrent;
				tuningVar.Domain = ITune.TuningDomain.WeldTuning;
				tuningVar.AvailableOffLine = true;
				tuningVar.UsingOriginalValue = true;
				tuningVar.Enabled = true;
				_htVariables.Add(tuningVar.Name, tuningVar);
			}
			if (_displayVoltage2)
			{
				tuningVar = new ITune.TuningVariable();
				tuningVar.Name = "weld_voltage2";
				tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WELDVOLT2");
				tuningVar.Unit = _voltageUnit;
				tuningVar.Increment = _incrVoltage;
				tuningVar.Domain = ITune.TuningDomain.WeldTuning;
				tuningVar.AvailableOffLine = true;
				tuningVar.UsingOriginalValue = true;
				tuningVar.Enabled = true;
				_htVariables.Add(tuningVar.Name, tuningVar);
			}
			if (_displayWirefeed2)
			{
				tuningVar = new ITune.TuningVariable();
				tuningVar.Name = "weld_wirefeed2";
				tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WELDWFEED2");
				tuningVar.Unit = _feedUnit;
				tuningVar.Increment = _incrWirefeed;
				tuningVar.Domain = ITune.TuningDomain.WeldTuning;
				tuningVar.AvailableOffLine = true;
				tuningVar.UsingOriginalValue = true;
				tuningVar.Enabled = true;
				_htVariables.Add(tuningVar.Name, tuningVar);
			}
			if (_displayControl2)
			{
				tuningVar = new ITune.TuningVariable();
				tuningVar.Name = "weld_control2";
				tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_CONTROL2");
				tuningVar.Unit = _controlUnit;
				tuningVar.Increment = _incrControl;
				tuningVar.Domain = ITune.TuningDomain.WeldTuning;
				tuningVar.AvailableOffLine = true;
				tuningVar.UsingOriginalValue = true;
				tuningVar.Enabled = true;
				_htVariables.Add(tuningVar.Name, tuningVar);
			}

			tuningVar = new ITune.TuningVariable();
			tuningVar.Name = "weave_width";
			tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WEAVEWIDTH");
			tuningVar.Unit = _lengthUnit;
			tuningVar.Increment = _incrDistance;
			tuningVar.Domain = ITune.TuningDomain.WeaveTuning;
			tuningVar.AvailableOffLine = true;
			tuningVar.UsingOriginalValue = true;
			tuningVar.Enabled = true;
			_htVariables.Add(tuningVar.Name, tuningVar);

			tuningVar = new ITune.TuningVariable();
			tuningVar.Name = "weave_height";
			tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WEAVEHEIGHT");
			tuningVar.Unit = _lengthUnit;
			tuningVar.Increment = _incrDistance;
			tuningVar.Domain = ITune.TuningDomain.WeaveTuning;
			tuningVar.AvailableOffLine = true;
			tuningVar.UsingOriginalValue = true;
			tuningVar.Enabled = true;
			_htVariables.Add(tuningVar.Name, tuningVar);

			tuningVar = new ITune.TuningVariable();
			tuningVar.Name = "weave_bias";
			tuningVar.NameToDisplay = _tpsRm.GetString("OPT560_AWTUN_TXT_WEAVEBIAS");
			tuningVar.Unit = _lengthUnit;
			tuningVar.Increment = _incrDistance;
			tuningVar.Domain = ITune.TuningDomain.WeaveTuning;
			tuningVar.AvailableOffLine = true;
			tuningVar.UsingOriginalValue = true;
			tuningVar.Enabled = true;
			_htVariables.Add(tuningVar.Name, tuningVar);

			// The array order follows the Hashtable's key enumeration, not the order the variables
			// were added above. Callers must not rely on the position of a variable in the
			// returned array.
			_rwArcTuningVars = new ITune.TuningVariable[_htVariables.Count];
			int index = 0;
			foreach (string name in _htVariables.Keys)
			{
				// The array and the table hold the same objects, because TuningVariable members
				// are assigned on a foreach variable later on, so it is a reference type. Values
				// set later through the table are visible through this array.
				_rwArcTuningVars[index] = (ITune.TuningVariable)_htVariables[name];
				index++;
			}

			return _rwArcTuningVars;
		}

		/// <summary>
		/// Set Executing state.
		/// </summary>
		public override void Start()
		{
			// Units and increments are reloaded before the executing flag is set, because the
			// selected arc system may have changed since construction.
			RefreshTuningIncrements();
			_executing = true;
		}

		/// <summary>
		/// Set Stopped state.
		/// </summary>
		public override void Stop()
		{
			_executing = false;
		}

		/// <summary>
		/// Called when a new weldstart is reached.
		/// </summary>
		public override void NewWeldSegment()
		{
			// New handles are looked up on every weld start. NewWeldData/NewWeaveData dispose the
			// previously current handle and take over these as the current ones.
			_rdInternalWeld_R = _controller.Rapid.GetRapidData("InternalWeld_R");
			_rdInternalWeave_R = _controller.Rapid.GetRapidData("InternalWeave_R");

			NewWeldData(_rdInternalWeld_R);
			NewWeaveData(_rdInternalWeave_R);
		}

		/// <summary>
		/// Called when the current welddata has changed.
		/// </summary>
		public void NewWeldData(RapidSymbol currentWelddata)
		{
			try
			{
				// The symbol's Scope is used as the path for a fresh RapidData lookup. If the
				// lookup fails with GeneralException, the previous current data and cached values
				// stay in place.
				NewWeldData(_controller.Rapid.GetRapidData(currentWelddata.Scope));
			}
			catch (GeneralException)
			{
				// Do nothing
			}
		}

		/// <summary>
		/// Called when the current weavedata has changed.
		/// </summary>
		public void NewWeaveData(RapidSymbol currentWeavedata)
		{
			try
			{
				// The symbol's Scope is used as the path for a fresh RapidData lookup. If the
				// lookup fails with GeneralException, the previous current weavedata and cached
				// values stay in place.
				NewWeaveData(_controller.Rapid.GetRapidData(currentWeavedata.Scope));
			}
			catch (GeneralException)
			{
				// Do nothing
			}
		}

		/// <summary>
		/// Read a variable from the RAPID program memory.
		/// </summary>
		/// <param name="varName">Name of the variable to read.</param>
		/// <param name="variable">Variable to read from RAPID program memory.</param>
		public override void ReadVariable(string varName, out ITune.TuningVariable variable)
		{
			double value = 0d;
			double orgValue = 0d;
			// An unknown name gives a null variable here, and the next line then throws
			// NullReferenceException.
			variable = (ITune.TuningVariable)_htVariables[varName];
			ExtractValuesFromCollection(variable.Name, out value, out orgValue);
			variable.Value = value;
			variable.OriginalValue = orgValue;
		}

		/// <summary>
		/// Write a variable to the RAPID program memory.
		/// </summary>
		/// <param name="variable">Variable to write to RAPID program memory</param>
		public override void WriteVariable(ITune.TuningVariable variable)
		{
			// The values are captured before the collection is changed, so both a rejected value
			// and a failed write can restore the variable to what it showed before.
			double prevValue, prevOrgValue;
			ExtractValuesFromCollection(variable.Name, out prevValue, out prevOrgValue);
			// If the new value is rejected the variable returns to its previous values.
			if (!InsertVariableValueInCollection(variable))
			{
				variable.Value = prevValue;
				variable.OriginalValue = prevOrgValue;
			}

			try
			{
				switch (variable.Domain)
				{
					case ITune.TuningDomain.WeldTuning:
						_strWelddata = _weldData.ToString();
						WriteDataToRobot(ITune.TuningDomain.WeldTuning, _strWelddata);
						break;
					case ITune.TuningDomain.WeaveTuning:
						_strWeavedata = _weaveData.ToString();
						WriteDataToRobot(ITune.TuningDomain.WeaveTuning, _strWeavedata);
						break;
				}
			}
			catch (GeneralException)
			{
				// The write to the controller failed, so the previous values are put back into
				// both the variable and _weldData/_weaveData. The cached data then matches what
				// the controller still holds.
				variable.Value = prevValue;
				variable.OriginalValue = prevOrgValue;
				InsertVariableValueInCollection(variable);
			}
		}

		/// <summary>
		/// Write multiple variables to the RAPID program memory.
		/// </summary>
		/// <param name="domain">Domain to write variables to (Weld/Weave tuning)</param>
		/// <param name="variables">Variables to write to RAPID program memory</param>
		public void WriteVariables(ITune.TuningDomain domain, ITune.TuningVariable[] variables)
		{
			try
			{
				//Store rapid data in collection
				foreach (ITune.TuningVariable tuningVar in variables)
				{
					// The return value is ignored here. A negative weld speed is silently kept at
					// its previous value, while the other variables in the batch are still stored
					// and written.
					InsertVariableValueInCollection(tuningVar);
				}

				//Store welddata and weavedata in rapiddata
				switch (domain)
				{
					case ITune.TuningDomain.WeldTuning:
						_strWelddata = _weldData.ToString();
						WriteDataToRobot(ITune.TuningDomain.WeldTuning, _strWelddata);
						break;
					case ITune.TuningDomain.WeaveTuning:
						_strWeavedata = _weaveData.ToString();
						WriteDataToRobot(ITune.TuningDomain.WeaveTuning, _strWeavedata);
						break;
				}
			}
			catch (GeneralException e)
			{
				// Unlike WriteVariable, this path does not roll back. The collection keeps the new
				// values, and the exception reaches the caller.
				ExceptionHandler.ReThrowException(this, "WriteVariables", e);
			}
		}

		/// <summary>
		/// Called when the masking rules are updated.
		/// </summary>
		public void UpdateMaskingRules()
		{
			// The rule update is forced before the relations are re-read, so the flags reflect the
			// new rules.
			_arcMasking.ForceMaskingRuleUpdate();
			UpdateRelations();
		}
		#endregion Overridden

		#region Private methods
		/// <summary>
		/// Called when the current welddata has changed. Updates the internal welddata collection.
		/// </summary>
		private void NewWeldData(RapidData rapidData)
		{
			try
			{
				// Close any open rapid data before updating
				if (_rdCurrentWelddata != null)
				{
					_rdCurrentWelddata.Dispose();
					_rdCurrentWelddata = null;
				}

				// The handle is stored before its value is read. If reading or parsing then
				// throws, writes in the stopped state still go to this new data.
				_rdCurrentWelddata = rapidData;

				// Get the welddata from the controller
				_strWelddata = rapidData.Value.ToString();

				// Update all welddata in the collection
				PrepareAllWelddata(_strWelddata);
			}
			catch (Exception exc)
			{
				ExceptionHelp.HandleException(this, "NewWeldData", exc);
			}
		}

		/// <summary>
		/// Called when the current weavedata has changed. Updates the weaving collection.
		/// </summary>
		private void NewWeaveData(RapidData rapidData)
		{
			try
			{
				// Close any open rapid data before updating
				if (_rdCurrentWeavedata != null)
				{
					_rdCurrentWeavedata.Dispose();
					_rdCurrentWeavedata = null;
				}

				// The handle is stored before its value is read. If reading or parsing then
				// throws, writes in the stopped state still target this new weavedata.
				_rdCurrentWeavedata = rapidData;

				// Get the weavedata from the controller
				_strWeavedata = rapidData.Value.ToString();

				// Update all weavedata in the collection
				PrepareAllWeavedata(_strWeavedata);
			}
			catch (Exception exc)
			{
				ExceptionHelp.HandleException(this, "NewWeaveData", exc);
			}
		}

		/// <summary>
		/// Write the welding data to the controller. Depens on executing state.
		/// </summary>
		/// <param name="domain">Weldtuning or weavetuning.</param>
		/// <param name="newValue">The new welding data.</param>
		private void WriteDataToRobot(ITune.TuningDomain domain, string newValue)
		{
			IRapidData rapidData = null;
			try
			{
				switch (domain)
				{
					case ITune.TuningDomain.WeldTuning:
						// While executing, tuning goes to the InternalWeld_W/InternalWeave_W data
						// fetched in the constructor. Otherwise it goes to the data last handed to
						// NewWeldData/NewWeaveData, which is null until one of those has run.
						if (_executing)
						{
							rapidData = _rdInternalWeld_W.Value;
							// The controller value is read, refilled from the text form of the
							// whole welddata, and assigned back. Assigning the property is what
							// writes to the controller; changing the read copy alone does not.
							rapidData.FillFromString(newValue);
							_rdInternalWeld_W.Value = rapidData;
						}
						else
						{
							rapidData = _rdCurrentWelddata.Value;
							rapidData.FillFromString(newValue);
							_rdCurrentWelddata.Value = rapidData;
						}
						break;
					case ITune.TuningDomain.WeaveTuning:
						if (_executing)
						{
							rapidData = _rdInternalWeave_W.Value;
							rapidData.FillFromString(newValue);
							_rdInternalWeave_W.Value = rapidData;
						}
						else
						{
							rapidData = _rdCurrentWeavedata.Value;
							rapidData.FillFromString(newValue);
							_rdCurrentWeavedata.Value = rapidData;
						}
						break;
				}
			}
			catch (GeneralException e)
			{
				ExceptionHandler.ReThrowException(this, "WriteDataToRobot", e);
			}
		}

		/// <summary>
		/// Setup all welding data.
		/// </summary>
		/// <param name="welddata">The welddata string.</param>
		private void PrepareAllWelddata(string welddata)
		{
			// This must run after QueryVariables. Before that the table lacks "weld_speed", the
			// cast below yields null and the assignment throws. NewWeldData catches that
			// exception.
			_weldData.FillFromString(welddata);

			if (_displayVoltage)
			{
				if (_htVariables.ContainsKey("weld_voltage"))
				{
					((ITune.TuningVariable)_htVariables["weld_voltage"]).Value = _weldData.MainArc.Voltage;
					((ITune.TuningVariable)_htVariables["weld_voltage"]).OriginalValue = _weldData.OrgArc.Voltage;
				}
			}
			if (_displayWirefeed)
			{
				if (_htVariables.ContainsKey("weld_wirefeed"))
				{
					ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_feedUnit);
					((ITune.TuningVariable)_htVariables["weld_wirefeed"]).Value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weldData.MainArc.WireFeed), convertUnit), 2);
					((ITune.TuningVariable)_htVariables["weld_wirefeed"]).OriginalValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weldData.OrgArc.WireFeed), convertUnit), 2);
				}
			}

			ArcSystemData.ConversionUnit conversionUnit = _arcSystemData.GetConversionUnit(_velocityUnit);
			((ITune.TuningVariable)_htVariables["weld_speed"]).Value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weldData.WeldSpeed), conversionUnit), 2);
			((ITune.TuningVariable)_htVariables["weld_speed"]).OriginalValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weldData.OrgWeldSpeed), conversionUnit), 2);

			if (_displayControl)
			{
				if (_htVariables.ContainsKey("weld_control"))
				{
					((ITune.TuningVariable)_htVariables["weld_control"]).Value = Convert.ToDouble(_weldData.MainArc.Control);
					((ITune.TuningVariable)_htVariables["weld_control"]).OriginalValue = Convert.ToDouble(_weldData.OrgArc.Control);
				}
			}
			if (_displayCurrent)
			{
				if (_htVariables.ContainsKey("weld_current"))
				{
					((ITune.TuningVariable)_htVariables["weld_current"]).Value = Convert.ToDouble(_weldData.MainArc.Current);
					((ITune.TuningVariable)_htVariables["weld_current"]).OriginalValue = Convert.ToDouble(_weldData.OrgArc.Current);
				}
			}
			if (_displayVoltage2)
			{
				if (_htVariables.ContainsKey("weld_voltage2"))
				{
					((ITune.TuningVariable)_htVariables["weld_voltage2"]).Value = _weldData.MainArc.Voltage2;
					((ITune.TuningVariable)_htVariables["weld_voltage2"]).OriginalValue = _weldData.OrgArc.Voltage2;
				}
			}
			if (_displayWirefeed2)
			{
				if (_htVariables.ContainsKey("weld_wirefeed2"))
				{
					ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_feedUnit);
					((ITune.TuningVariable)_htVariables["weld_wirefeed2"]).Value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weldData.MainArc.WireFeed2), convertUnit), 2);
					((ITune.TuningVariable)_htVariables["weld_wirefeed2"]).OriginalValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weldData.OrgArc.WireFeed2), convertUnit), 2);
				}
			}
			if (_displayControl2)
			{
				if (_htVariables.ContainsKey("weld_control2"))
				{
					((ITune.TuningVariable)_htVariables["weld_control2"]).Value = Convert.ToDouble(_weldData.MainArc.Control2);
					((ITune.TuningVariable)_htVariables["weld_control2"]).OriginalValue = Convert.ToDouble(_weldData.OrgArc.Control2);
				}
			}
		}

		/// <summary>
		/// Setup all weaving data and add it to the collection.
		/// </summary>
		/// <param name="weavedata">The weavedata string.</param>
		private void PrepareAllWeavedata(string weavedata)
		{
			// QueryVariables must have filled the table first. Otherwise the unguarded "weave_*"
			// lookups return null and the assignments throw.
			_weaveData.FillFromString(weavedata);
			ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);

			((ITune.TuningVariable)_htVariables["weave_width"]).Value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weaveData.WeaveWidth), convertUnit), 2);
			((ITune.TuningVariable)_htVariables["weave_width"]).OriginalValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weaveData.OrgWeaveWidth), convertUnit), 2);

			((ITune.TuningVariable)_htVariables["weave_height"]).Value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weaveData.WeaveHeight), convertUnit), 2);
			((ITune.TuningVariable)_htVariables["weave_height"]).OriginalValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weaveData.OrgWeaveHeight), convertUnit), 2);

			((ITune.TuningVariable)_htVariables["weave_bias"]).Value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weaveData.WeaveBias), convertUnit), 2);
			((ITune.TuningVariable)_htVariables["weave_bias"]).OriginalValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(Convert.ToDouble(_weaveData.OrgWeaveBias), convertUnit), 2);
		}

		/// <summary>
		/// Insert the new value into the collection after conversion to the SI unit.
		/// </summary>
		/// <param name="variable">The variable to insert.</param>
		/// <returns>False if weld speed is below 0.</returns>
		private bool InsertVariableValueInCollection(ITune.TuningVariable variable)
		{
			if (variable.Name == "weld_voltage")
			{
				// Voltage, control and current are stored without unit conversion, mirroring
				// ExtractValuesFromCollection.
				_weldData.MainArc.Voltage = Convert.ToSingle(variable.Value);
				_weldData.OrgArc.Voltage = Convert.ToSingle(variable.OriginalValue);
			}
			else if (variable.Name == "weld_wirefeed")
			{
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_feedUnit);
				_weldData.MainArc.WireFeed = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.Value, convertUnit));
				_weldData.OrgArc.WireFeed = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.OriginalValue, convertUnit));
			}
			else if (variable.Name == "weld_speed")
			{
				// Only negative speeds are rejected, and zero is accepted. On rejection no field
				// of _weldData changes, including the original speed.
				if (variable.Value < 0)
				{
					return false; // Speed cannot be below 0 since the robot will stop.
				}
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_velocityUnit);
				// The local-unit value is converted back to SI and stored as float. The round trip
				// can therefore differ from the displayed two-decimal value in the last digits.
				_weldData.WeldSpeed = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.Value, convertUnit));
				_weldData.OrgWeldSpeed = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.OriginalValue, convertUnit));
			}
			else if (variable.Name == "weld_control")
			{
				_weldData.MainArc.Control = Convert.ToSingle(variable.Value);
				_weldData.OrgArc.Control = Convert.ToSingle(variable.OriginalValue);
			}
			else if (variable.Name == "weld_current")
			{
				_weldData.MainArc.Current = Convert.ToSingle(variable.Value);
				_weldData.OrgArc.Current = Convert.ToSingle(variable.OriginalValue);
			}
			else if (variable.Name == "weld_voltage2")
			{
				_weldData.MainArc.Voltage2 = Convert.ToSingle(variable.Value);
				_weldData.OrgArc.Voltage2 = Convert.ToSingle(variable.OriginalValue);
			}
			else if (variable.Name == "weld_wirefeed2")
			{
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_feedUnit);
				_weldData.MainArc.WireFeed2 = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.Value, convertUnit));
				_weldData.OrgArc.WireFeed2 = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.OriginalValue, convertUnit));
			}
			else if (variable.Name == "weld_control2")
			{
				_weldData.MainArc.Control2 = Convert.ToSingle(variable.Value);
				_weldData.OrgArc.Control2 = Convert.ToSingle(variable.OriginalValue);
			}

			// This is a separate if chain from the weld names above. A name matches at most one
			// branch, and unknown names fall through to return true with nothing changed.
			if (variable.Name == "weave_width")
			{
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);
				_weaveData.WeaveWidth = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.Value, convertUnit));
				_weaveData.OrgWeaveWidth = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.OriginalValue, convertUnit));
			}
			else if (variable.Name == "weave_height")
			{
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);
				_weaveData.WeaveHeight = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.Value, convertUnit));
				_weaveData.OrgWeaveHeight = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.OriginalValue, convertUnit));
			}
			else if (variable.Name == "weave_bias")
			{
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);
				_weaveData.WeaveBias = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.Value, convertUnit));
				_weaveData.OrgWeaveBias = Convert.ToSingle((decimal)_arcSystemData.ConvertToSI(variable.OriginalValue, convertUnit));
			}
			return true;
		}

		/// <summary>
		/// Get the specified variable values from the collection and convert them to the local unit.
		/// </summary>
		/// <param name="varName">The name to search for.</param>
		/// <param name="value">The current active value.</param>
		/// <param name="orgValue">The original value.</param>
		private void ExtractValuesFromCollection(string varName, out double value, out double orgValue)
		{
			// Unknown names leave both outputs at zero.
			value = 0d;
			orgValue = 0d;
			if (varName == "weld_voltage")
			{
				value = Convert.ToDouble(_weldData.MainArc.Voltage);
				orgValue = Convert.ToDouble(_weldData.OrgArc.Voltage);
			}
			else if (varName == "weld_wirefeed")
			{
				value = Convert.ToDouble(_weldData.MainArc.WireFeed);
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_feedUnit);
				value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(value, convertUnit), 2);
				orgValue = Convert.ToDouble(_weldData.OrgArc.WireFeed);
				orgValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(orgValue, convertUnit), 2);
			}
			else if (varName == "weld_speed")
			{
				value = Convert.ToDouble(_weldData.WeldSpeed);
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_velocityUnit);
				value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(value, convertUnit), 2);
				orgValue = Convert.ToDouble(_weldData.OrgWeldSpeed);
				orgValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(orgValue, convertUnit), 2);
			}
			else if (varName == "weld_control")
			{
				value = Convert.ToDouble(_weldData.MainArc.Control);
				orgValue = Convert.ToDouble(_weldData.OrgArc.Control);
			}
			else if (varName == "weld_current")
			{
				value = Convert.ToDouble(_weldData.MainArc.Current);
				orgValue = Convert.ToDouble(_weldData.OrgArc.Current);
			}
			else if (varName == "weld_voltage2")
			{
				value = Convert.ToDouble(_weldData.MainArc.Voltage2);
				orgValue = Convert.ToDouble(_weldData.OrgArc.Voltage2);
			}
			else if (varName == "weld_wirefeed2")
			{
				value = Convert.ToDouble(_weldData.MainArc.WireFeed2);
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_feedUnit);
				value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(value, convertUnit), 2);
				orgValue = Convert.ToDouble(_weldData.OrgArc.WireFeed2);
				orgValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(orgValue, convertUnit), 2);
			}
			else if (varName == "weld_control2")
			{
				value = Convert.ToDouble(_weldData.MainArc.Control2);
				orgValue = Convert.ToDouble(_weldData.OrgArc.Control2);
			}

			if (varName == "weave_width")
			{
				value = Convert.ToDouble(_weaveData.WeaveWidth);
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);
				value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(value, convertUnit), 2);
				orgValue = Convert.ToDouble(_weaveData.OrgWeaveWidth);
				orgValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(orgValue, convertUnit), 2);
			}
			else if (varName == "weave_height")
			{
				value = Convert.ToDouble(_weaveData.WeaveHeight);
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);
				value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(value, convertUnit), 2);
				orgValue = Convert.ToDouble(_weaveData.OrgWeaveHeight);
				orgValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(orgValue, convertUnit), 2);
			}
			else if (varName == "weave_bias")
			{
				value = Convert.ToDouble(_weaveData.WeaveBias);
				ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);
				value = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(value, convertUnit), 2);
				orgValue = Convert.ToDouble(_weaveData.OrgWeaveBias);
				orgValue = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(orgValue, convertUnit), 2);
			}
		}

		/// <summary>
		/// Get the different local units.
		/// </summary>
		private void GetUnits()
		{
			int selectedSystem = _arcSystemData.GetSelectedSystem();
			_lengthUnit = _arcSystemData.GetLengthUnit(selectedSystem);
			_feedUnit = _arcSystemData.GetFeedUnit(selectedSystem);
			_velocityUnit = _arcSystemData.GetVelocityUnit(selectedSystem);
		}

		/// <summary>
		/// Obtain the tuning incremental values from the selected arc system file.
		/// </summary>
		private void GetIncrements()
		{
			_incrWeldSpeed = _arcSystemData.GetIncrWeldSpeed();
			ArcSystemData.ConversionUnit convertUnit = _arcSystemData.GetConversionUnit(_velocityUnit);
			// The increment is converted to the display unit and rounded to two decimals. A
			// converted step below 0.005 becomes 0.
			_incrWeldSpeed = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(_incrWeldSpeed, convertUnit), 2);

			_incrWirefeed = _arcSystemData.GetIncrWirefeed();
			convertUnit = _arcSystemData.GetConversionUnit(_feedUnit);
			_incrWirefeed = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(_incrWirefeed, convertUnit), 2);

			_incrDistance = _arcSystemData.GetIncrDistance();
			convertUnit = _arcSystemData.GetConversionUnit(_lengthUnit);
			_incrDistance = (double)Math.Round((decimal)_arcSystemData.ConvertFromSI(_incrDistance, convertUnit), 2);

			// These increments are used as stored, without unit conversion.
			_incrVoltage = _arcSystemData.GetIncrVoltage();
			_incrControl = _arcSystemData.GetIncrControl();
			_incrCurrent = _arcSystemData.GetIncrCurrent();
		}

		/// <summary>
		/// Update the the masking rules depending on the mainscope.
		/// </summary>
		private void UpdateRelations()
		{
			// The scope must be set before the relation checks so they answer for the active weld
			// task and selected system. New flags only take effect at the next QueryVariables.
			_arcMasking.SetActiveScope(_arcSystemData.GetActiveWeldTask(), _arcSystemData.GetSelectedSystem());
			_displayVoltage = _arcMasking.CheckVariableRelation("voltage");
			_displayWirefeed = _arcMasking.CheckVariableRelation("wirefeed");
			_displayControl = _arcMasking.CheckVariableRelation("control");
			_displayCurrent = _arcMasking.CheckVariableRelation("current");
			_displayVoltage2 = _arcMasking.CheckVariableRelation("voltage2");
			_displayWirefeed2 = _arcMasking.CheckVariableRelation("wirefeed2");
			_displayControl2 = _arcMasking.CheckVariableRelation("control2");
		}

		/// <summary>
		/// Refresh all increments and units, since the FlexPendant can only load one system at a time.
		/// </summary>
		private void RefreshTuningIncrements()
		{
			// Units must be read before increments. GetIncrements converts the SI increments using
			// the current unit strings.
			GetUnits();
			GetIncrements();
			// The variables are updated in place, so the array last returned by QueryVariables
			// sees the new units and increments. Voltage, control and current keep their fixed
			// units and only get new increments.
			foreach (ITune.TuningVariable tuningVar in _htVariables.Values)
			{
				if (tuningVar.Name == "weld_voltage")
				{
					tuningVar.Increment = _incrVoltage;
				}
				else if (tuningVar.Name == "weld_wirefeed")
				{
					tuningVar.Increment = _incrWirefeed;
					tuningVar.Unit = _feedUnit;
				}
				else if (tuningVar.Name == "weld_speed")
				{
					tuningVar.Increment = _incrWeldSpeed;
					tuningVar.Unit = _velocityUnit;
				}
				else if (tuningVar.Name == "weld_control")
				{
					tuningVar.Increment = _incrControl;
				}
				else if (tuningVar.Name == "weld_current")
				{
					tuningVar.Increment = _incrCurrent;
				}
				else if (tuningVar.Name == "weld_voltage2")
				{
					tuningVar.Increment = _incrVoltage;
				}
				else if (tuningVar.Name == "weld_wirefeed2")
				{
					tuningVar.Increment = _incrWirefeed;
					tuningVar.Unit = _feedUnit;
				}
				else if (tuningVar.Name == "weld_control2")
				{
					tuningVar.Increment = _incrControl;
				}

				if (tuningVar.Name == "weave_width")
				{
					tuningVar.Increment = _incrDistance;
					tuningVar.Unit = _lengthUnit;
				}
				else if (tuningVar.Name == "weave_height")
				{
					tuningVar.Increment = _incrDistance;
					tuningVar.Unit = _lengthUnit;
				}
				else if (tuningVar.Name == "weave_bias")
				{
					tuningVar.Increment = _incrDistance;
					tuningVar.Unit = _lengthUnit;
				}
			}
		}
		#endregion Private methods
	}
}
