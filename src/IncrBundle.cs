/*
 * Pairs a double increment with a modified flag, both defaulting to false and 0. As a struct it is
 * copied on assignment, so setting a property on a copy leaves the original unchanged.
 */
namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Increment value together with its modified flag.
    /// </summary>
    public struct IncrBundle
    {
        bool _modified;
        double _incrValue;

        public bool Modified
        {
            get
            {
                return _modified;
            }
            set
            {
                _modified = value;
            }
        }

        public double IncrValue
        {
            get
            {
                return _incrValue;
            }
            set
            {
                _incrValue = value;
            }
        }
    }
}
