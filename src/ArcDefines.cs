namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Unit system used by the arc welding system
    /// </summary>
    public struct Awsysunit
    {
        public string name;
        public string velocity_unit;
        public string length_unit;
        public string feed_unit;
        public string system_name;
        /// <summary>
        /// Marks whether the other fields hold a usable unit system.
        /// </summary>
        public bool valid;
    }

    /// <summary>
    /// Process domains that can be blocked
    /// </summary>
    internal enum BlockedDomain
    {
        /// <summary>
        /// Values are set explicitly so they stay stable if members are reordered or added.
        /// </summary>
        Welding = 0,
        Weaving = 1,
        Tracking = 2,
    }

    /// <summary>
    /// An element describing a tuning plug-in to load
    /// </summary>
    public struct ITuneXmlElement
    {
        /// <summary>
        /// LoadAssembly and Class together identify the type to create for the plug-in named here.
        /// </summary>
        public string Name;
        public string LoadAssembly;
        public string Class;
    }
}
