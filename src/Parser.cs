using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using System.Collections;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Summary description for Parser.
    /// </summary>
    public class Parser : IDisposable
    {
        private ArcSystemData _arcSystemData;
        private AwSysData _awSysData;
        private Hashtable _htRealValue;

        private string _result = string.Empty;
        private string _strVar = string.Empty;
        private string _strValue = string.Empty;
        private string _currScope;
        private int _activeArcSystem;

        private string[] _strArr = new string[2];


        /// <summary>
        /// Constructor for the Parser class
        /// </summary>
        /// <param name="task">Active task name.</param>
        /// <param name="activeArcSystem">Active arc system.</param>
        public Parser(string task, int activeArcSystem)
        {
            _currScope = task;
            _activeArcSystem = activeArcSystem;
            _arcSystemData = new ArcSystemData();

            // Load and store the current arc system
            _htRealValue = new Hashtable();
            // Arc system fields are read once here. Later substitutions use this snapshot of the
            // task and system given at construction.
            _awSysData = _arcSystemData.ReadAwSysFunc(_currScope, _activeArcSystem);
        }


        /// <summary>
        /// Cleaning up the allocated resources.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_htRealValue != null)
                {
                    _htRealValue = null;
                }
                if (_arcSystemData != null)
                {
                    _arcSystemData.Dispose();
                    _arcSystemData = null;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", e);
            }
        }


        /// <summary>
        /// Checks and converts a string, access the awsysdata-setup for the current arc system.
        /// </summary>
        /// <param name="relation_string">The string to check and convert.</param>
        /// <returns>Converted string (rapid variabled substitued with real values).</returns>
        public string FilterRapidVariables(string relation_string)
        {
            try
            {
                int i = 0;
                _result = "";

                // Replaces each {name} with that field's value. Example: "{a}=1 and {b}<>0", with
                // a=1 and b=0, becomes "1=1 and 0<>0".
                while (i <= relation_string.Length - 1)
                {
                    // Enter only on first open curly sign { (indicates sub string should be converted)
                    if (relation_string[i] == '{')
                    {
                        // Set variable name to empty string
                        _strVar = "";

                        // Enter until close curly sign } is found
                        while (relation_string[i] != '}')
                        {
                            // Extra opening braces are skipped, so "{{a}}" still reads a.
                            if (relation_string[i] == '{')
                            {
                                i++;
                            }
                            else
                            {
                                // Build variable name
                                _strVar += (relation_string[i]);
                                i++;
                            }
                        }

                        // Each field is looked up at most once for the lifetime of this Parser.
                        if (_htRealValue.ContainsKey(_strVar))
                        {
                            // Variable substitue found in hashtable
                            _strValue = (string)_htRealValue[_strVar];
                        }
                        else
                        {
                            // Get value (lookup in active arc system)
                            _strValue = _arcSystemData.GetAwSysFuncFieldValue(_awSysData, _strVar);
                            _htRealValue.Add(_strVar, _strValue);
                        }

                        _result = _result + _strValue;
                    }
                    else
                    {
                        // A stray '}' outside a placeholder is dropped.
                        if (relation_string[i] != '}')
                        {
                            _result = _result + relation_string[i];
                        }
                        i++;
                    }
                }
                return _result;
            }
            catch (Exception)
            {
            }
            // Any failure returns an empty string, which ReplaceAndEvaluate treats as visible.
            return string.Empty;
        }
    }
}
