/*
 * Holds arc weld seam data: twelve scalar timing, speed and mode values plus four nested ArcData
 * records, converted to and from RAPID data text. FillFromString splits the outer text into
 * sixteen items. It hands the items at indices 2, 8, 11 and 14 whole to each nested
 * ArcData.FillFromString, which unwraps and splits them again. ToString does the reverse by
 * placing each ArcData.ToString result in the array as a single item.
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
    /// Structure for Arc Weld Seam Data
    /// </summary>
    public struct SeamData : IRapidData
    {
        public float		PurgeTime;
        public float		PreflowTime;

        public ArcData		IgnitionArc;
        public float		IgnitionModeDelay;

        public int			ScrapeStart;

        public float		HeatSpeed;
        public float		HeatTime;
        public float		HeatDistance;
        public ArcData		HeatArc;

        public float		CoolTime;

        public float		FillTime;
        public ArcData		FillArc;

        public float 		BurnbackTime;
        public float		RollbackTime;
        public ArcData		BurnbackArc;

        public float		PostflowTime;

        public void FillFromString(string newValue)
        {
            try
            {
                string values = DataTextHelper.GetInternalData(newValue);
                ArrayList strList = DataTextHelper.GetValues(values);
                
                // An outer list shorter than sixteen items throws at the first missing index,
                // leaving earlier scalars and any arcs already filled updated.
                this.PurgeTime				= Single.Parse( (string)strList[0], CultureInfo.InvariantCulture );
                this.PreflowTime			= Single.Parse( (string)strList[1], CultureInfo.InvariantCulture );

                // The nested call mutates IgnitionArc in place because it is a field, not a copy.
                // Its failures go first to ArcData's own catch, so if HandleException returns
                // there, parsing continues with index 3.
                this.IgnitionArc.FillFromString( (string)strList[2] );
                this.IgnitionModeDelay		= Single.Parse( (string)strList[3], CultureInfo.InvariantCulture );

                // ScrapeStart is the only integer and is parsed with the current culture, matching
                // its plain ToString() call.
                this.ScrapeStart			= Int32.Parse( (string)strList[4] );

                this.HeatSpeed				= Single.Parse( (string)strList[5], CultureInfo.InvariantCulture );
                this.HeatTime				= Single.Parse( (string)strList[6], CultureInfo.InvariantCulture );
                this.HeatDistance			= Single.Parse( (string)strList[7], CultureInfo.InvariantCulture );
                this.HeatArc.FillFromString( (string)strList[8] );

                this.CoolTime				= Single.Parse( (string)strList[9], CultureInfo.InvariantCulture );

                this.FillTime				= Single.Parse( (string)strList[10], CultureInfo.InvariantCulture );
                this.FillArc.FillFromString( (string)strList[11] );

                this.BurnbackTime			= Single.Parse( (string)strList[12], CultureInfo.InvariantCulture );
                this.RollbackTime			= Single.Parse( (string)strList[13], CultureInfo.InvariantCulture );
                this.BurnbackArc.FillFromString( (string)strList[14] );

                this.PostflowTime			= Single.Parse( (string)strList[15], CultureInfo.InvariantCulture );
            }
            catch(System.Exception ex)
            {
                // Only failures in the scalar items, in casting or in indexing reach this catch
                // directly. Errors inside a nested arc are handled first by ArcData's catch.
                ExceptionHandler.HandleException("Seamdata", "FillFromString", ex);
            }
        }// FillFromString
        
        public override string ToString()
        {
            // Positions here must follow the indices in FillFromString, for example IgnitionArc at
            // item 2 and PostflowTime at item 15, with each ArcData text taking one slot.
            return DataTextHelper.CreateValues(new string[] {
                PurgeTime.ToString(CultureInfo.InvariantCulture),
                PreflowTime.ToString(CultureInfo.InvariantCulture),

                IgnitionArc.ToString(),
                IgnitionModeDelay.ToString(CultureInfo.InvariantCulture),

                ScrapeStart.ToString(),

                HeatSpeed.ToString(CultureInfo.InvariantCulture),
                HeatTime.ToString(CultureInfo.InvariantCulture),
                HeatDistance.ToString(CultureInfo.InvariantCulture),
                HeatArc.ToString(),

                CoolTime.ToString(CultureInfo.InvariantCulture),

                FillTime.ToString(CultureInfo.InvariantCulture),
                FillArc.ToString(),

                BurnbackTime.ToString(CultureInfo.InvariantCulture),
                RollbackTime.ToString(CultureInfo.InvariantCulture),
                BurnbackArc.ToString(),

                PostflowTime.ToString(CultureInfo.InvariantCulture) });
        } // ToString

    }; // SeamData

}//namespace // DRAVEVIO.Robotics.Processes.Arc
