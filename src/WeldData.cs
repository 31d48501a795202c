/*
 * Holds arc weld data as two speeds and two nested ArcData records, converted to and from RAPID
 * data text. Items 2 and 3 are handed whole to ArcData.FillFromString, and ToString puts each
 * ArcData text back as one item in the same place.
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
    /// Structure for Arc Weld Data
    /// </summary>
    public struct WeldData : IRapidData
    {
        public float		WeldSpeed;
        public float		OrgWeldSpeed;
        public ArcData		MainArc;
        public ArcData		OrgArc;
        
        public void FillFromString(string newValue)
        {
            try
            {
                string values = DataTextHelper.GetInternalData(newValue);
                ArrayList strList = DataTextHelper.GetValues(values);
                
                this.WeldSpeed		= Single.Parse((string)strList[0], CultureInfo.InvariantCulture);
                this.OrgWeldSpeed	= Single.Parse((string)strList[1], CultureInfo.InvariantCulture);
                
                // MainArc is filled before OrgArc, each in place because they are fields. Each
                // nested call reports its own parse errors through ExceptionHandler under the name
                // ArcData.
                MainArc.FillFromString( (string)strList[2] );
                OrgArc.FillFromString( (string)strList[3] );
            }
            catch(System.Exception ex)
            {
                ExceptionHandler.HandleException("Welddata", "FillFromString", ex);
            }
        }// FillFromString
        
        public string ToString()
        {
            return DataTextHelper.CreateValues(new string[] {
                WeldSpeed.ToString(CultureInfo.InvariantCulture),
                OrgWeldSpeed.ToString(CultureInfo.InvariantCulture),
                MainArc.ToString(),
                OrgArc.ToString() });
        } // ToString

    }; // WeldData

}//namespace // DRAVEVIO.Robotics.Processes.Arc
