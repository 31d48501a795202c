/*
 * Holds one arc weld schedule record of two integers and seven floats, and converts it to and from
 * RAPID data text. FillFromString unwraps and splits the text through DataTextHelper and reads the
 * items by position. ToString passes the fields to DataTextHelper.CreateValues in that same order,
 * so the two methods must change together.
 */
using System;
using System.Collections;
using System.Globalization;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Structure for Arc Weld Schedule Data
    /// </summary>
    public struct ArcData : IRapidData
    {
        public Int32		Schedule;
        public Int32		Mode;
        public float		Voltage;
        public float		WireFeed;
        public float		Control;
        public float		Current;
        public float		Voltage2;
        public float		WireFeed2;
        public float		Control2;
        
        /// <summary>
        /// Index 0 goes to Schedule and index 8 to Control2. A list shorter than nine items throws
        /// at the first missing index, and extra items are ignored.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string values = DataTextHelper.GetInternalData(newValue);
                ArrayList strList = DataTextHelper.GetValues(values);
                
                this.Schedule	= Int32.Parse((string)strList[0]);
                this.Mode		= Int32.Parse((string)strList[1]);
                // Floats use the invariant culture on both sides, so "25.5" reads as 25.5 and is
                // written back as "25.5" even on a machine that writes a decimal comma. The two
                // integers use the current culture.
                this.Voltage	= Single.Parse((string)strList[2], CultureInfo.InvariantCulture);
                this.WireFeed	= Single.Parse((string)strList[3], CultureInfo.InvariantCulture);
                this.Control	= Single.Parse((string)strList[4], CultureInfo.InvariantCulture);
                this.Current	= Single.Parse((string)strList[5], CultureInfo.InvariantCulture);
                this.Voltage2	= Single.Parse((string)strList[6], CultureInfo.InvariantCulture);
                this.WireFeed2	= Single.Parse((string)strList[7], CultureInfo.InvariantCulture);
                this.Control2	= Single.Parse((string)strList[8], CultureInfo.InvariantCulture);
            }
            catch(System.Exception ex)
            {
                // Any parse, cast or index failure lands here. Fields assigned before the failing
                // item keep their new values and later ones keep what they held.
                ExceptionHandler.HandleException("ArcData", "FillFromString", ex);
            }
        }// FillFromString
        
        public override string ToString()
        {
            return DataTextHelper.CreateValues(new string[] {
                Schedule.ToString(),
                Mode.ToString(),
                Voltage.ToString(CultureInfo.InvariantCulture),
                WireFeed.ToString(CultureInfo.InvariantCulture),
                Control.ToString(CultureInfo.InvariantCulture),
                Current.ToString(CultureInfo.InvariantCulture),
                Voltage2.ToString(CultureInfo.InvariantCulture),
                WireFeed2.ToString(CultureInfo.InvariantCulture),
                Control2.ToString(CultureInfo.InvariantCulture) });
        } // ToString

    }; // ArcData

}//namespace // DRAVEVIO.Robotics.Processes.Arc
