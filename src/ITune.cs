using System;
using DRAVEVIO.Robotics.Taf.Base;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// A interface for the arc tune software
    /// </summary>
    abstract public class ITune 
    {
        /// <summary>
        /// Tuning domain info.
        /// </summary>
        public enum TuningDomain { WeldTuning, WeaveTuning };

        /// <summary>
        /// Class used for a Tuning variable.
        /// </summary>
        public class TuningVariable 
        {
            /// <summary>
            /// ITuneHelper creates implementations with Activator.CreateInstance, so each one needs
            /// a public parameterless constructor. Its Dispose calls Dispose on every instance it
            /// created. These fields carry no checks; values pass through as written.
            /// </summary>
            public string Name;
            public string NameToDisplay;
            public double Value;
            public double OriginalValue;
            public double Increment;
            public string Unit;
            public TuningDomain Domain;
            public bool AvailableOffLine;
            public bool UsingOriginalValue;
            public bool Enabled;
        }

        /// <summary>
        /// Dispose method for iTune
        /// </summary>
        abstract public void Dispose();
        
        /// <summary>
        /// Method for querying available tuning variables 
        /// </summary>
        /// <returns>Array of tuing variables</returns>
        abstract public TuningVariable[] QueryVariables();

        /// <summary>
        /// Write tuning variable.
        /// </summary>
        /// <param name="variable">Variable to write.</param>
        abstract public void WriteVariable(TuningVariable variable);

        /// <summary>
        /// Read a tuning variable
        /// </summary>
        /// <param name="varName">Variable name</param>
        /// <param name="variable">Variable structure</param>
        abstract public void ReadVariable(string varName, out TuningVariable variable);

        /// <summary>
        /// Start tune
        /// </summary>
        abstract public void Start();

        /// <summary>
        /// Stop tune
        /// </summary>
        abstract public void Stop();

        /// <summary>
        /// Denotes new weld segment and may cause refresh of tuning vriables.
        /// </summary>
        abstract public void NewWeldSegment();
    }
}
