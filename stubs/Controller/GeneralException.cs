// Stand-in for the robot controller's SDK: the exception every failed controller call throws.
using System;

namespace DRAVEVIO.Robotics
{
    public class GeneralException : Exception
    {
        public GeneralException(string message) : base(message) { }

        public GeneralException(string message, Exception inner) : base(message, inner) { }
    }
}
