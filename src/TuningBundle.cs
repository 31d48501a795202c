namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Helper class pairing a tuning handle with its tuning variable.
    /// </summary>
    internal class TuningBundle
    {
        /// <summary>
        /// Both fields are public and unvalidated; the caller fills them as a pair.
        /// </summary>
        public ITune handle;
        public ITune.TuningVariable tuningInfo;
    }

}
