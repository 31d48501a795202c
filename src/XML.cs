using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps;
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Class for read/write the xml logic (maskingrule)
    /// </summary>
    public class XML : IDisposable
    {
        private Controller _controller;
        private ArcDclWrapper _arcDclWrapper;
        private ArcSystemData _arcSystemData;
        private Parser _parser;

        private Eval2Bool _eval;
        private XmlTextReader reader;

        private Hashtable _htRelations;
        private Hashtable _htMask;
        /// <summary>
        /// Static and shared by all instances. The first unit attribute seen for an element name is
        /// kept.
        /// </summary>
        private static Hashtable _htUnits;
        private string _currScope;
        private string _resourceDirPath = "";
        private int _activeArcSystem;
        private int _track_system;
        /// <summary>
        /// Set by the ArcMasking reflector handler when a new command file is loaded. It forces the
        /// rules to be rebuilt instead of taken from the cache.
        /// </summary>
        public static bool _isDirty = false;

        /// <summary>
        /// Constructor for the XML class
        /// </summary>
        /// <param name="arcDclWrapper">The arc dcl wrapper pointer.</param>
        public XML(ArcDclWrapper arcDclWrapper)
        {
            _controller = new Controller();
            _arcDclWrapper = arcDclWrapper;
            _arcSystemData = new ArcSystemData();

            if (_htUnits == null)
            {
                _htUnits = new Hashtable();
            }

            // Set up share resource directory
            StringBuilder dir = new StringBuilder();
            dir.Append(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase));
            dir.Append("\\");
            _resourceDirPath = dir.ToString();

            // CodeBase is a URI, so its scheme prefix is removed before GetFullPath normalizes the
            // directory.
            if (_resourceDirPath.StartsWith("file:"))
            {
                // Strip url string portion file\\\.
                _resourceDirPath = _resourceDirPath.Remove(0, 6);
            }
            _resourceDirPath = Path.GetFullPath(_resourceDirPath);
        }


        /// <summary>
        /// Clean-up allocated resources.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_controller != null)
                {
                    _controller.Dispose();
                    _controller = null;
                }
                if (_arcSystemData != null)
                {
                    _arcSystemData.Dispose();
                    _arcSystemData = null;
                }
                if (_parser != null)
                {
                    _parser.Dispose();
                    _parser = null;
                }
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (_htRelations != null)
                {
                    _htRelations.Clear();
                    _htRelations = null;
                }
                if (_htMask != null)
                {
                    _htMask = null;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", e);
            }
        }


        /// <summary>
        /// Reads and updates the masking handler xml file. Retrieves all elements under the root attribute set.
        /// Formats all the xml data so that it can be added to the hashtable.
        /// Retreives arc system information and converts the data to match the xml nodes and attributes.
        /// Parses the arc system data data and the xml data rules to get a true condition.
        /// Masking indicators are added to the masking hashtable which is returned to the visibility/enabling faciltiy.
        /// </summary>
        private void UpdateMaskingRules()
        {
            try
            {
                // Get masking hashtable saved from an earlier match
                _htMask = _arcSystemData.GetMaskingRule(_currScope, _activeArcSystem);
                // The cached table for this task and arc system is reused unless the dirty flag is
                // set or no table is cached yet.
                if (_isDirty || _htMask == null)
                {
                    if (_parser != null)
                        _parser.Dispose();
                    _parser = new Parser(_currScope, _activeArcSystem);
                    _eval = new Eval2Bool();

                    _htMask = new System.Collections.Hashtable();

                    // Assemble xml structure to hashtable
                    AssembleXml();

                    // Match xml data with arc system data built in code, evaluate to find true cond
                    ReplaceAndEvaluate();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.HandleException(this, "UpdateMaskingRules", ex);
            }
        }


        /// <summary>
        /// Reads xml file with help of xml reader. Reads all diffrent bracket types
        /// stored in separate datatable (sub name, row).
        /// </summary>
        private void AssembleXml()
        {
            try
            {
                try
                {
                    _htRelations = new Hashtable();

                    // Initialize xml file reader
                    reader = new XmlTextReader(new StreamReader(_resourceDirPath + "ArcMaskingRules.xml"));
                    // With no resolver, external references in the rules file are not fetched.
                    reader.XmlResolver = null;

                    // Process xml tags in file, start with root node
                    while (reader.Read())
                    {
                        // Skip everything in root node (not needed)
                        if (reader.Name == "configuration")
                        {
                            reader.Skip();
                        }

                        // Match xml tag node type with element and a relation attribute is found
                        if (reader.HasAttributes && reader.NodeType == XmlNodeType.Element)
                        {
                            // Elements without a relation attribute never enter the mask, so they
                            // stay visible. A repeated element name with a relation makes Add
                            // throw; this is logged, and the rest of the file is not read.
                            string s = reader.GetAttribute("relation");
                            if (s != null)
                                _htRelations.Add(reader.Name, s);

                            // Save units to have as default while not searching in archsys_wave in the ackloop
                            if (!_htUnits.ContainsKey(reader.Name))
                                _htUnits.Add(reader.Name, reader.GetAttribute("unit"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelp.HandleException(this, "AssemblyXml", ex);
                }
            }
            finally
            {
                // The reader stays null when the rules file cannot be opened.
                if (reader != null)
                    reader.Close();
            }
        }


        /// <summary>
        /// Converts the string, access the awsysdata-setup for the current arc system.
        /// Matching xml and arc system data, builds a new string with replaced values which is parsed to a boolean evaluation.
        /// If a true condition is found, the mask indicator is added to the hashtable.
        /// </summary>
        private void ReplaceAndEvaluate()
        {
            try
            {
                string str = string.Empty;

                // An evaluation failure stops the loop. The partly filled table is then used but
                // not cached.
                foreach (string varName in _htRelations.Keys)
                {
                    // Convert all relation strings using parse logic
                    str = _parser.FilterRapidVariables((string)_htRelations[varName]);

                    // A relation that substitutes to an empty string counts as visible.
                    if (str.Equals(string.Empty))
                    {
                        _htMask.Add(varName, "True");
                    }
                    else
                    {
                        // Evaluate string (converted relation string) to true or false
                        bool b = _eval.EvalString2Bool(str);
                        // Stored as "True" or "False". Convert.ToBoolean in GetRelation ignores
                        // case, so the "true" written for tracking fields also reads as true.
                        _htMask.Add(varName, b.ToString());
                    }
                }

                // Add data to static hashtable (share between instances)
                _arcSystemData.AddMaskingRule(_htMask, _currScope, _activeArcSystem);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.HandleException(this, "ReplaceAndEvaluate", ex);
            }
        }


        /// <summary>
        /// This method should be called from ArcDataCommon.dll to get the mask status for a certain variable
        /// Variables not included in the xml are set to be visable
        /// </summary>
        /// <param name="varName"></param>
        /// <returns>True or False for the current arc system</returns>
        public bool GetRelation(string varName)
        {
            // Variables not included in the xml are set to be visable
            if (_htMask == null || !_htMask.ContainsKey(varName))
            {
                // With no table, or no rule for the name, the variable is visible.
                return true;
            }

            return Convert.ToBoolean(_htMask[varName]);
        }


        /// <summary>
        /// Get the unit type of variable
        /// </summary>
        /// <param name="varName"></param>
        /// <returns>The unit type, or an empty string if none is defined</returns>
        public string GetUnit(string varName)
        {
            if (_htUnits == null || !_htUnits.ContainsKey(varName))
            {
                // An empty unit type makes ConvertData return values unconverted.
                return string.Empty;
            }

            // An element without a unit attribute was stored as null.
            return (string)_htUnits[varName] ?? string.Empty;
        }


        /// <summary>
        /// Update scop by data type
        /// </summary>
        /// <param name="task"></param>
        /// <param name="dataType"></param>
        public void SetActiveScope(string task, string dataType)
        {
            // Any unrecognized data type falls back to arc system 1.
            int systemNr = 1;
            if (dataType == "welddata" || dataType == "weavedata" || dataType == "seamdata" || dataType == "trackdata")
            {
                systemNr = 1;
            }
            if (dataType == "welddata1" || dataType == "weavedata1" || dataType == "seamdata1" || dataType == "trackdata1")
            {
                systemNr = 2;
            }
            if (dataType == "welddata2" || dataType == "weavedata2" || dataType == "seamdata2" || dataType == "trackdata2")
            {
                systemNr = 3;
            }

            this.SetActiveScope(task, systemNr);
        }


        /// <summary>
        /// Finds the current task panel.
        /// </summary>
        /// <param name="task">task name</param>
        public void SetActiveScope(string task, int systemNr)
        {
            // Task names are compared with case. Each Task is disposed after the check. An
            // unmatched name falls back to the active weld task.
            Task[] task_list = _controller.Rapid.GetTasks();
            _currScope = "Built-In";
            foreach (Task t in task_list)
            {
                using (t)
                {
                    if (task == t.Name)
                        _currScope = task;
                }
            }
            if (_currScope == "Built-In")
                _currScope = _arcSystemData.GetActiveWeldTask();
            _activeArcSystem = systemNr;
            // Masks are fetched or rebuilt on every scope change.
            UpdateMaskingRules();
        }


        /// <summary>
        /// Sets the tracking mode so that only one tracking group is visible.
        /// </summary>
        /// <param name="trackSystem">The track system.</param>
        public void SetTrackSystem(int trackSystem)
        {
            _track_system = trackSystem;
            UpdateTrackdataVisibility(); 
        }


        /// <summary>
        /// Updates the trackdata masking visibility.
        /// </summary>
        private void UpdateTrackdataVisibility()
        {
            try
            {
                // 0 shows only the original tracking fields and 1 only the Advanced Track fields.
                // Any other value hides both groups, leaving track_system and store_path visible.
                // With no table yet, the exception is swallowed.
                int s = _track_system;

                // Update masking of original tracking
                _htMask["track_system"] = "true";
                _htMask["store_path"] = "true";
                _htMask["track_type"] = (s == 0).ToString();
                _htMask["gain_y"] = (s == 0).ToString();
                _htMask["gain_z"] = (s == 0).ToString();
                _htMask["weld_penetration"] = (s == 0).ToString();
                _htMask["track_bias"] = (s == 0).ToString();
                _htMask["min_weave"] = (s == 0).ToString();
                _htMask["max_weave"] = (s == 0).ToString();
                _htMask["min_speed"] = (s == 0).ToString();
                _htMask["max_speed"] = (s == 0).ToString();

                // Update masking of Advanced Track
                _htMask["joint_no"] = (s == 1).ToString();
                _htMask["filter"] = (s == 1).ToString();
                _htMask["seamoffs_y"] = (s == 1).ToString();
                _htMask["seamoffs_z"] = (s == 1).ToString();
                _htMask["seamadapt_y"] = (s == 1).ToString();
                _htMask["seamadapt_z"] = (s == 1).ToString();
                _htMask["track_mode"] = (s == 1).ToString();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Updates the masking rules.
        /// </summary>
        public void MaskingRuleUpdate()
        {
            UpdateMaskingRules();
        }
	}
}
