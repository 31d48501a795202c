using System;
using System.Linq;
using System.Globalization;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	/// <summary>
    /// Summary description for ArcMasking.
	/// </summary>
	public class ArcMasking : TpsProcessAdaptions, IDisposable 
	{
        private ArcSystemData _arcSystemData;
        private ArcDclWrapper _arcDclWrapper;
        /// <summary>
        /// Position of the last leaf read from stValArray. It starts at -1 because FastFilter
        /// increments before reading, so the first leaf reads element 0.
        /// </summary>
        private int _globalIndex = -1;
        /// <summary>
        /// Arc system number from 1 to 3, taken from the data type suffix: none gives 1, "1" gives
        /// 2, "2" gives 3.
        /// </summary>
        private int _activeArcSystem = 1;
        private string _activeTask = "";
        /// <summary>
        /// Guards every call into _xml, whose tables are rebuilt in place when the scope changes.
        /// </summary>
        private object _xmlLock = new object();
        /// <summary>
        /// Static so the reflector handler is registered once per application, however many
        /// instances are created.
        /// </summary>
        private static bool _isReflectorSubscribed = false;
        private XML _xml;

        /// <summary>
        /// Constructor for ArcMasking
        /// </summary>
		public ArcMasking()
		{
            _arcSystemData = new ArcSystemData();
            _arcDclWrapper = new ArcDclWrapper();
            // The XML rule reader shares this instance's wrapper.
            _xml = new XML(_arcDclWrapper);
            _rdBrowser = new RapidDataBrowser();

            //ISSUE CLC-1359 
            //If this is the only instance, register the reflector event handler.
            //(subscribe only once in the lifetime of the application)
            if (!_isReflectorSubscribed)
            {
                // A failed subscription is swallowed and the flag stays false, so the next
                // instance tries again.
                try
                {
                    DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime.TafReflector.SubscribeCategory(null,
                        new TafReflectorEventHandler(TafReflector_TafReflectorMessage), "STARTUPREADY");
                    _isReflectorSubscribed = true;
                }
                catch (System.Exception) {}
            }    
        }

        /// <summary>
        /// The finalizer passes false, so only the disposed flag is set and no member objects are
        /// touched.
        /// </summary>
        ~ArcMasking()
        {
            Dispose(false);
        }


        /// <summary>
        /// Eventhandler for reflector messages.
        /// The event handler updates the isDirty (STARTUPREADY) used when a new command file is loaded. 
        /// </summary>
        private static void TafReflector_TafReflectorMessage(object sender, TafReflectionMessage message)
        {
            try
            {
                // Only STARTUPREADY marks the rules dirty, which makes XML rebuild its masks
                // instead of reusing the cached table.
                if (message.Category == "STARTUPREADY")
                {
                    XML._isDirty = true;
                }
            }
            catch (Exception) {}
        }


        /// <summary>
        /// The Arc Data objects calls this method when it don't know the 
        /// active scope for a variable
        /// </summary>
        /// <param name="var_name">The variable name</param>
        /// <returns>True if this variable should be visible or not</returns>
        public bool CheckVariableRelation(string var_name)
        {
            lock (_xmlLock)
            {
                return _xml.GetRelation(var_name);
            }
        }


        /// <summary>
        /// Forces an update of the masking rules.
        /// </summary>
        public void ForceMaskingRuleUpdate()
        {
            lock (_xmlLock)
            {
                _xml.MaskingRuleUpdate();
            }
        }


        /// <summary>
        /// Sets the active task and arc system.
        /// </summary>
        /// <param name="task">The task name</param>
        /// <param name="systemNr">The arc system number</param>
        public void SetActiveScope(string task, int systemNr)
        {
            // Scope is stored before the rules are rebuilt, so GetUnit and ConvertData use the
            // same task and arc system as the masks.
            _activeTask = task;
            _activeArcSystem = systemNr;
            lock (_xmlLock)
            {
                _xml.SetActiveScope(task, systemNr);
            }
        }

        private static RapidDataDefinition _rdd;
        private RapidDataBrowser _rdBrowser;

        private RapidData.ValueType _valuetype;
        private string[] stValArray;
        private bool _valueFilled = false;

        private bool _disposed = false;

        /// <summary>
        /// Release allocated resources
        /// </summary>   
        private void Dispose(bool disposing)
        {
            try
            {
                if (!_disposed)
                {
                    // Set before the members are released, so a second Dispose call, or one after
                    // a failed release, does nothing.
                    _disposed = true;
                    if (disposing)
                    {
                        if (_rdBrowser != null)
                        {
                            _rdBrowser.Dispose();
                            _rdBrowser = null;
                        }
                        if (_arcSystemData != null)
                        {
                            _arcSystemData.Dispose();
                            _arcSystemData = null;
                        }
                        if (_arcDclWrapper != null)
                        {
                            _arcDclWrapper.Dispose();
                            _arcDclWrapper = null;
                        }
                        if (_xml != null)
                        {
                            _xml.Dispose();
                            _xml = null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", e);
            }
        }

        /// <summary>
        /// Release allocated resources
        /// </summary>   
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region Methods for ArcMasking

        /// <summary>
        /// Strips the outer brackets and then splits on every comma, nested or not. Example:
        /// "[1,[2,3]]" gives "1", "[2" and "3]".
        /// </summary>
        public static void GetSubValues(string data, out string[] values)
		{
			data = GetInternalData(data);
			values = data.Split(',');
		}

		//===============================================================
		// Name		: GetInternalData
		// Purpose	: 
		//===============================================================
		public static string GetInternalData(string data)
		{
			// Surrounding whitespace is ignored. At least three characters are required, so "[]"
			// also throws. Example: " [a] " returns "a".
			data = data.Trim();
			if (data.Length < 3 || data[0] != '[' || data[data.Length - 1] != ']')
			{
				throw new Exception(string.Format(
					"The string '{0}' is missing initial or final bracket", data));
			}
			return data.Substring(1, data.Length - 2);
		}

		//===============================================================
		// Name		: TrimQuotes
		// Purpose	: 
		//===============================================================
		public static string TrimQuotes(string data) 
		{

			// Removes every double quote, not only the outer ones. Example: "a\"b\"" becomes "ab".
			int i = data.IndexOf("\"");
			if(i >= 0) 
			{
				data = data.Replace("\"","");
      
			}
			return data;
		}

		//===============================================================
		// Name		: TrimArrayQuotes
		// Purpose	: 
		//===============================================================
		public static string[] TrimArrayQuotes(string[] data) 
		{
			// Changes the array in place and returns the same array.
			for(int i = 0; i < data.Length; i++) 
			{
				data[i] = TrimQuotes(data[i]);
			}
			return data;
		}

        #endregion

        #region Override methods from TpsProcessAdaptions

        //===============================================================
        // Name		: SetActiveScope
        // Purpose	: 
        //===============================================================
        public override void SetActiveScope(string task, string dataType)
        {
            _activeTask = task;
            // Any other data type keeps the previous arc system here, while XML.SetActiveScope
            // falls back to system 1.
            if (dataType == "welddata" || dataType == "weavedata" || dataType == "seamdata" || dataType == "trackdata")
            {
                _activeArcSystem = 1;
            }
            if (dataType == "welddata1" || dataType == "weavedata1" || dataType == "seamdata1" || dataType == "trackdata1")
            {
                _activeArcSystem = 2;
            }
            if (dataType == "welddata2" || dataType == "weavedata2" || dataType == "seamdata2" || dataType == "trackdata2")
            {
                _activeArcSystem = 3;
            }
            lock (_xmlLock)
            {
                _xml.SetActiveScope(task, dataType);
            }
        }

        //===============================================================
        // Name		: FilterDataItem
        // Purpose	: 
        //===============================================================
        public override bool FilterDataItem(RapidDataDefinition rdd)
        {
            // track_system is applied first, so the tracking group masks are current when its
            // relation is checked.
            if (rdd.Name == "track_system")
            {
                lock (_xmlLock)
                {
                    _xml.SetTrackSystem(Convert.ToInt32(rdd.Value));
                }
            }
            return CheckVariableRelation(rdd.Name);
        }

        //===============================================================
        // Name		: ConvertData
        // Purpose	: Convert value stored in value, Called by TPSScreen for display and input
        //===============================================================
        public override string ConvertData(RapidDataDefinition rdd, TpsProcessAdaptions.ConvertOperation op)
        {
            return ConvertData(rdd.Name, rdd.Value, op);
        }

		//===============================================================
		// Name		: GetUnit
		// Purpose	:
		//===============================================================
		public override string GetUnit(RapidDataDefinition rdd)
		{
			string unit = string.Empty;

            try
			{
                // The unit type comes from the element's unit attribute in the rules file. An
                // unknown or missing type leaves the unit empty.
                Awsysunit awSysUnit;
                string unitType = "";
                lock (_xmlLock)
                {
                    unitType = _xml.GetUnit(rdd.Name);
                }

                awSysUnit = _arcSystemData.GetAwSysUnit(_activeArcSystem, _activeTask);
                switch (unitType)
                {
                    case "velocity_unit":
                        unit = _arcSystemData.PrettyPrintUnit(awSysUnit.velocity_unit);
                        break;
                    case "length_unit":
                        unit = _arcSystemData.PrettyPrintUnit(awSysUnit.length_unit);
                        break;
                    case "feed_unit":
                        unit = _arcSystemData.PrettyPrintUnit(awSysUnit.feed_unit);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and shown as no unit rather than stopping the screen.
                ExceptionHelp.HandleException(this, "GetUnit", ex);
                return string.Empty;
            }
            return unit;
		}

        #endregion

        #region Additional Methods

        public override string FilterValueString(RapidDataDefinition rdd)
        {
            // With _valueFilled set, FastFilter reads each leaf's own value instead of the
            // flattened stValArray.
            _valueFilled = true;
            _globalIndex = -1;
            return FastFilter(rdd, rdd.Value);
        }

        public override string FilterValueString(RapidDataInfo rdi)
        {
            try
            {
                string strVal = String.Empty;

                _valuetype = RapidData.ValueType.Value;

                // The static definition is reused when the type name matches the previous call, so
                // it is shared by all instances.
                if (_rdd != null && rdi.DataType == _rdd.BaseDataType.Name)
                {
                    strVal = _rdBrowser.ReadCurrentValue(rdi);
                }
                else
                {
                    RapidData rd = new RapidData(rdi);
                    try
                    {
                        _rdd = rd.GetDataTypeDefinition();
                        strVal = rd.Read(_valuetype);
                    }
                    finally
                    {
                        // rd is disposed even when reading the definition or the value throws.
                        if (rd != null)
                        {
                            rd.Dispose();
                        }
                    }
                }

                // Flattens the value into one string per leaf in declaration order, matching the
                // order FastFilter walks. Example: "[[1,2],3]" gives "1", "2", "3".
                GetSubValues(strVal, out stValArray);
                stValArray = RemoveBrackets(stValArray);

                // Reset before each walk. _valueFilled false makes leaves come from stValArray by
                // index.
                _globalIndex = -1;
                _valueFilled = false;

                return FastFilter(_rdd, strVal);
            }
            catch (Exception ex)
            {
                // Any failure is logged and an empty string is returned.
                DclConsole.WriteLine(string.Format(
                    "[ArcMasking.ArcMasking] Error: FilterValueString failed with message '{0}'", ex.Message));
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts the data from byte to SI unit and vice versa
        /// Operation enum value tells what to do
        /// </summary>      
        /// <param name="val">SI unit base value to convert</param>
        /// <returns>converted value</returns>		
        private string ConvertData(string name, string val, TpsProcessAdaptions.ConvertOperation op)
        {
            // Values are parsed with the invariant culture, so a comma decimal separator fails. A
            // failed parse is logged and the original string is returned.
            double tmp = 0;
            try
            {
                // Map variables with unit string, and get the correct conversion record
                // Get the units for this address and add to variable
                // possible values are 
                // [length_unit],[feed_unit],[velocity_unit]
                string strUnit = "";
                string unitType = "";
                lock (_xmlLock)
                {
                    unitType = _xml.GetUnit(name);
                }

                // Get records for active arc system from dataset
                Awsysunit awSysUnit = _arcSystemData.GetAwSysUnit(_activeArcSystem, _activeTask);
                tmp = double.Parse(val, CultureInfo.InvariantCulture);

                // Get aw_sys field values (unit values) for active awysunit dataset
                switch (unitType)
                {
                    case "velocity_unit":
                        strUnit = awSysUnit.velocity_unit;
                        break;
                    case "length_unit":
                        strUnit = awSysUnit.length_unit;
                        break;
                    case "feed_unit":
                        strUnit = awSysUnit.feed_unit;
                        break;
                }

                // Get the conversion unit for the wanted mes unit
                if (strUnit != "")
                {
                    ArcSystemData.ConversionUnit cvu = _arcSystemData.GetConversionUnit(strUnit);
                    switch (op)
                    {
                        case ConvertOperation.ConversionFromSI:
                            // Display values are rounded to 2 decimals and stored SI values to 5,
                            // so a round trip keeps the SI precision. Example: 12.3456 from SI
                            // shows as 12.35. A double outside decimal range, or NaN, throws on
                            // the cast, and val is returned unchanged.
                            tmp = decimal.ToDouble((decimal.Round((decimal)_arcSystemData.ConvertFromSI(tmp, cvu), 2)));
                            break;
                        case ConvertOperation.ConversionToSI:
                            tmp = decimal.ToDouble((decimal.Round((decimal)_arcSystemData.ConvertToSI(tmp, cvu), 5)));
                            break;
                    }
                }
                else
                {
                    // Don't convert if no setting exists
                    return val;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "ConvertData", ex);
                return val;
            }
            // Invariant culture keeps '.' as the decimal point in the returned text.
            return tmp.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Resolves the data structure and matches datatypes with wall expression values
        /// </summary>      
        /// <param name="rdd">root RapidDataDefinition variable</param>
        /// <returns>strVal string containing the filtered variable value</returns>		
        private string FastFilter(RapidDataDefinition rdd, string strVal)
        {
            try
            {
                // Loop structure variables in hierarchial order
                string result = string.Empty;

                // Depth-first walk. _globalIndex must advance once per leaf in the same order as
                // stValArray, including hidden leaves, or later values shift onto the wrong
                // fields.
                switch (rdd.BaseDataType.SymbolType)
                {
                    case SymbolType.Value:
                        // Incremented before the visibility check, so a hidden leaf still uses up
                        // its slot.
                        _globalIndex++;

                        if (rdd.Name == "track_system")
                        {
                            lock (_xmlLock)
                            {
                                _xml.SetTrackSystem(Convert.ToInt32(_valueFilled ? rdd.Value : GetValueByIndex(_globalIndex)));
                            }
                        }

                        // A hidden leaf yields an empty string, which the enclosing record leaves
                        // out.
                        if (CheckVariableRelation(rdd.Name))
                        {
                            if (_valueFilled)
                            {
                                result = ConvertData(rdd, ConvertOperation.ConversionFromSI);
                            }
                            else
                            {
                                result = ConvertData(rdd.Name, GetValueByIndex(_globalIndex), ConvertOperation.ConversionFromSI);
                            }
                        }
                        break;

                    case SymbolType.Record:
                        if (CheckVariableRelation(rdd.Name))
                        {
                            result = "[";
                            foreach (RapidDataDefinition rddArray in rdd.Components)
                            {
                                string s = FastFilter(rddArray, rddArray.ToString());
                                // Hidden components leave no empty slot. Example: a="1", b hidden,
                                // c="3" gives "[1,3]".
                                if (s != string.Empty)
                                {
                                    result += s + ",";
                                }
                            }
                            // Drops the separator after the last kept component. A record whose
                            // components are all hidden gives "[]".
                            result = result.TrimEnd(',');
                            result += "]";
                        }
                        else
                        {
                            // A hidden record still advances the index by one per leaf, nested
                            // records included, so the leaves after it stay aligned.
                            _globalIndex += LeafCount(rdd);
                        }
                        break;
                }

                result = result.TrimEnd(',');
                return result;
            }
            catch (Exception ex)
            {
                // On failure this part becomes an empty string, and the enclosing record omits it.
                DclConsole.WriteLine(string.Format(
                    "[ArcMasking.ArcMasking] Error: FastFilter failed with message '{0}'", ex.Message));
            }
            return string.Empty;
        }

        /// <summary>
        /// Number of value leaves in a component: 1 for a value, the sum over its components for a
        /// record.
        /// </summary>
        private int LeafCount(RapidDataDefinition rdd)
        {
            if (rdd.BaseDataType.SymbolType != SymbolType.Record)
            {
                return 1;
            }
            int count = 0;
            foreach (RapidDataDefinition component in rdd.Components)
            {
                count += LeafCount(component);
            }
            return count;
        }

        /// <summary>
        /// Remove bracket brackets
        /// </summary>
        /// <param name="inArr">string[] with array data with bracket</param>
        /// <returns>string[] array data without brackets</returns>	
        private string[] RemoveBrackets(string[] inArr)
        {
            // Removes every '[' and ']' anywhere in each element, in place.
            for (int i = 0; i <= inArr.Length - 1; i++)
            {
                inArr[i] = inArr[i].Replace("[", "");
                inArr[i] = inArr[i].Replace("]", "");
            }
            return inArr;
        }

        /// <summary>
        /// Get array element data by global index
        /// </summary>
        /// <param name="index"></param>
        /// <returns>strVal string containing the filtered variable value</returns>		
        private string GetValueByIndex(int index)
        {
            return stValArray[index];
        }
        #endregion
    }
}
