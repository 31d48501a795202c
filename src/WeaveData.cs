/*
 * Holds arc weld weave settings as fifteen floats and converts them to and from RAPID data text.
 * FillFromString reads items 0 to 14 by position with the invariant culture. ToString emits the
 * same fields in the same order through DataTextHelper.CreateValues, so a value written out reads
 * back into the same field.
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
    /// Structure for Arc Weld Weave Data
    /// </summary>
    public struct WeaveData : IRapidData
    {
        public float		WeaveShape;
        public float		WeaveType;
        public float		WeaveLength;
        public float		WeaveWidth;
        public float		WeaveHeight;
        public float		DwellLeft;
        public float		DwellCenter;
        public float		DwellRight;
        public float		WeaveDir;
        public float		WeaveTilt;
        public float		WeaveOri;
        public float		WeaveBias;
        /// <summary>
        /// The three Org fields are separate values at items 12 to 14, read and written
        /// independently of WeaveWidth, WeaveHeight and WeaveBias. Nothing here copies one to the
        /// other.
        /// </summary>
        public float		OrgWeaveWidth;
        public float		OrgWeaveHeight;
        public float		OrgWeaveBias;
        
        public void FillFromString(string newValue)
        {
            try
            {
                string values = DataTextHelper.GetInternalData(newValue);
                ArrayList strList = DataTextHelper.GetValues(values);
                
                // The invariant culture keeps "2.5" as 2.5 on a machine that uses a decimal comma,
                // where a current-culture parse could misread it.
                this.WeaveShape		= Single.Parse((string)strList[0], CultureInfo.InvariantCulture);
                this.WeaveType		= Single.Parse((string)strList[1], CultureInfo.InvariantCulture);
                this.WeaveLength	= Single.Parse((string)strList[2], CultureInfo.InvariantCulture);
                this.WeaveWidth		= Single.Parse((string)strList[3], CultureInfo.InvariantCulture);
                this.WeaveHeight	= Single.Parse((string)strList[4], CultureInfo.InvariantCulture);
                this.DwellLeft		= Single.Parse((string)strList[5], CultureInfo.InvariantCulture);
                this.DwellCenter	= Single.Parse((string)strList[6], CultureInfo.InvariantCulture);
                this.DwellRight		= Single.Parse((string)strList[7], CultureInfo.InvariantCulture);
                this.WeaveDir		= Single.Parse((string)strList[8], CultureInfo.InvariantCulture);
                this.WeaveTilt		= Single.Parse((string)strList[9], CultureInfo.InvariantCulture);
                this.WeaveOri		= Single.Parse((string)strList[10], CultureInfo.InvariantCulture);
                this.WeaveBias		= Single.Parse((string)strList[11], CultureInfo.InvariantCulture);
                this.OrgWeaveWidth	= Single.Parse((string)strList[12], CultureInfo.InvariantCulture);
                this.OrgWeaveHeight	= Single.Parse((string)strList[13], CultureInfo.InvariantCulture);
                this.OrgWeaveBias	= Single.Parse((string)strList[14], CultureInfo.InvariantCulture);
            }
            catch(System.Exception ex)
            {
                // A list shorter than fifteen items fails at the first missing index. The fields
                // before it are already updated and the rest keep their previous values.
                ExceptionHandler.HandleException("Weavedata", "FillFromString", ex);
            }
        }// FillFromString
        
        public string ToString()
        {
            // Positions here must equal the parse indices, for example WeaveDir at 8 and
            // OrgWeaveBias at 14, so a field added in one place must be added at the same index in
            // the other.
            return DataTextHelper.CreateValues(new string[] {
                WeaveShape.ToString(CultureInfo.InvariantCulture),
                WeaveType.ToString(CultureInfo.InvariantCulture),
                WeaveLength.ToString(CultureInfo.InvariantCulture),
                WeaveWidth.ToString(CultureInfo.InvariantCulture),
                WeaveHeight.ToString(CultureInfo.InvariantCulture),
                DwellLeft.ToString(CultureInfo.InvariantCulture),
                DwellCenter.ToString(CultureInfo.InvariantCulture),
                DwellRight.ToString(CultureInfo.InvariantCulture),
                WeaveDir.ToString(CultureInfo.InvariantCulture),
                WeaveTilt.ToString(CultureInfo.InvariantCulture),
                WeaveOri.ToString(CultureInfo.InvariantCulture),
                WeaveBias.ToString(CultureInfo.InvariantCulture),
                OrgWeaveWidth.ToString(CultureInfo.InvariantCulture),
                OrgWeaveHeight.ToString(CultureInfo.InvariantCulture),
                OrgWeaveBias.ToString(CultureInfo.InvariantCulture) });
        } // ToString

    }; // WeaveData

}//namespace // DRAVEVIO.Robotics.Processes.Arc
