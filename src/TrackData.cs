/*
 * Holds seam tracking settings as a TrackData record that nests one ArcTrackData and one
 * OptTrackData, each converting itself to and from RAPID data text. TrackData.FillFromString reads
 * three scalars and passes items 3 and 4 whole to the nested structs, which split them again.
 * TrackData.ToString writes the nested results back as single items in the same positions.
 * TrackData keeps its fields private, so outside code reaches its contents only through these two
 * methods.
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
    /// Structure for Arc Weld Seam Tracking Data
    /// </summary>
    public struct TrackData : IRapidData
    {
        private float		TrackSystem;
        private bool		StorePath;
        private float		MaxCorr;
        private ArcTrackData		ArcTrack;
        private OptTrackData		OptTrack;
        
        public void FillFromString(string newValue)
        {
            try
            {
                string values = DataTextHelper.GetInternalData(newValue);
                ArrayList strList = DataTextHelper.GetValues(values);
                
                // TrackSystem is parsed as a float with the invariant culture, so an item "1"
                // gives 1.0 and is written back as "1".
                this.TrackSystem	= Single.Parse((string)strList[0], CultureInfo.InvariantCulture);
                // StorePath accepts "True" or "false" in any letter case; other text throws and
                // skips the remaining items.
                this.StorePath		= Boolean.Parse((string)strList[1]);
                this.MaxCorr		= Single.Parse((string)strList[2], CultureInfo.InvariantCulture);

                // Each nested call has its own try/catch, so a malformed arc tracking item is
                // handled inside ArcTrackData first. If HandleException returns there, OptTrack is
                // still filled from index 4.
                ArcTrack.FillFromString( (string)strList[3] );
                OptTrack.FillFromString( (string)strList[4] );
            }
            catch(System.Exception ex)
            {
                // A list with exactly four items fills ArcTrack and then throws at index 4, so
                // OptTrack keeps its old values.
                ExceptionHandler.HandleException("Trackdata", "FillFromString", ex);
            }
        }// FillFromString
        
        /// <summary>
        /// Items follow the FillFromString order, with the text of each nested struct taking one
        /// slot at positions 3 and 4.
        /// </summary>
        public string ToString()
        {
            return DataTextHelper.CreateValues(new string[] {
                TrackSystem.ToString(CultureInfo.InvariantCulture),
                StorePath.ToString(),
                MaxCorr.ToString(CultureInfo.InvariantCulture),

                ArcTrack.ToString(),
                OptTrack.ToString() });
        } // ToString

    }; // TrackData


    /// <summary>
    /// Structure for Arc Weld Seam Arc Tracking Data
    /// </summary>
    public struct ArcTrackData : IRapidData
    {
        public float TrackType;
        public float GainY;
        public float GainZ;
        public float WeldPenetration;
        public float TrackBias;
        public float MinWeave;
        public float MaxWeave;
        public float MinSpeed;
        public float MaxSpeed;
        
        /// <summary>
        /// Reads nine invariant-culture floats from indices 0 to 8. TrackType is a float like the
        /// rest, so "1" and "1.0" both parse to 1.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string values = DataTextHelper.GetInternalData(newValue);
                ArrayList strList = DataTextHelper.GetValues(values);
                
                this.TrackType		= Single.Parse((string)strList[0], CultureInfo.InvariantCulture);
                this.GainY			= Single.Parse((string)strList[1], CultureInfo.InvariantCulture);
                this.GainZ			= Single.Parse((string)strList[2], CultureInfo.InvariantCulture);
                this.WeldPenetration= Single.Parse((string)strList[3], CultureInfo.InvariantCulture);
                this.TrackBias		= Single.Parse((string)strList[4], CultureInfo.InvariantCulture);
                this.MinWeave		= Single.Parse((string)strList[5], CultureInfo.InvariantCulture);
                this.MaxWeave		= Single.Parse((string)strList[6], CultureInfo.InvariantCulture);
                this.MinSpeed		= Single.Parse((string)strList[7], CultureInfo.InvariantCulture);
                this.MaxSpeed		= Single.Parse((string)strList[8], CultureInfo.InvariantCulture);
            }
            catch(System.Exception ex)
            {
                // A failure leaves the fields before the bad index updated and the rest unchanged,
                // and it is reported under the name ArcTrackData rather than Trackdata.
                ExceptionHandler.HandleException("ArcTrackData", "FillFromString", ex);
            }
        }// FillFromString
        
        public string ToString()
        {
            // Each value's position must equal its parse index, from TrackType at 0 to MaxSpeed at
            // 8, or a round trip would swap fields.
            return DataTextHelper.CreateValues(new string[] {
                TrackType.ToString(CultureInfo.InvariantCulture),
                GainY.ToString(CultureInfo.InvariantCulture),
                GainZ.ToString(CultureInfo.InvariantCulture),
                WeldPenetration.ToString(CultureInfo.InvariantCulture),
                TrackBias.ToString(CultureInfo.InvariantCulture),
                MinWeave.ToString(CultureInfo.InvariantCulture),
                MaxWeave.ToString(CultureInfo.InvariantCulture),
                MinSpeed.ToString(CultureInfo.InvariantCulture),
                MaxSpeed.ToString(CultureInfo.InvariantCulture) });
        } // ToString

    }; // ArcTrackData
    
    
    /// <summary>
    /// Structure for Arc Weld Seam Optical Tracking Data
    /// </summary>
    public struct OptTrackData : IRapidData
    {
        public float JointNo;
        public float Filter;
        public float SeamoffsY;
        public float SeamoffsZ;
        public float SeamadaptY;
        public float SeamadaptZ;
        public float TrackMode;

        /// <summary>
        /// Reads seven invariant-culture floats from indices 0 to 6. JointNo and TrackMode are
        /// floats here too, so "2" round-trips as "2".
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string values = DataTextHelper.GetInternalData(newValue);
                ArrayList strList = DataTextHelper.GetValues(values);
                
                this.JointNo		= Single.Parse((string)strList[0], CultureInfo.InvariantCulture);
                this.Filter			= Single.Parse((string)strList[1], CultureInfo.InvariantCulture);
                this.SeamoffsY		= Single.Parse((string)strList[2], CultureInfo.InvariantCulture);
                this.SeamoffsZ		= Single.Parse((string)strList[3], CultureInfo.InvariantCulture);
                this.SeamadaptY		= Single.Parse((string)strList[4], CultureInfo.InvariantCulture);
                this.SeamadaptZ		= Single.Parse((string)strList[5], CultureInfo.InvariantCulture);
                this.TrackMode		= Single.Parse((string)strList[6], CultureInfo.InvariantCulture);
            }
            catch(System.Exception ex)
            {
                // A short or malformed list leaves the fields before the failing index updated and
                // the later ones unchanged.
                ExceptionHandler.HandleException("OptTrackData", "FillFromString", ex);
            }
        }// FillFromString
        
        public string ToString()
        {
            // JointNo is item 0 and TrackMode item 6 here and in FillFromString, so any change
            // must move both places together.
            return DataTextHelper.CreateValues(new string[] {
                JointNo.ToString(CultureInfo.InvariantCulture),
                Filter.ToString(CultureInfo.InvariantCulture),
                SeamoffsY.ToString(CultureInfo.InvariantCulture),
                SeamoffsZ.ToString(CultureInfo.InvariantCulture),
                SeamadaptY.ToString(CultureInfo.InvariantCulture),
                SeamadaptZ.ToString(CultureInfo.InvariantCulture),
                TrackMode.ToString(CultureInfo.InvariantCulture) });
        } // ToString

    }; // OptTrackData

}//namespace // DRAVEVIO.Robotics.Processes.Arc
