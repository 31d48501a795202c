// Stand-in for the pendant's application framework: the program-data editor's process plug-in contract.
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Base of a process plug-in of the program-data editor: the editor calls SetActiveScope before
    /// showing a datum, then asks which components to show, their units and their display values.
    /// </summary>
    public abstract class TpsProcessAdaptions
    {
        public enum ConvertOperation
        {
            ConversionFromSI,
            ConversionToSI
        }

        public abstract void SetActiveScope(string task, string dataType);

        public abstract bool FilterDataItem(RapidDataDefinition rdd);

        public abstract string ConvertData(RapidDataDefinition rdd, ConvertOperation op);

        public abstract string GetUnit(RapidDataDefinition rdd);

        public abstract string FilterValueString(RapidDataDefinition rdd);

        public abstract string FilterValueString(RapidDataInfo rdi);
    }
}
