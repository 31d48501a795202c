using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics;


namespace DRAVEVIO.Robotics.Processes.Arc
{
    //=================================================
    // BlockedEventArgs is a wrapper for the Controller SignalChangedEventArgs (domain)
    internal class BlockedEventArgs : EventArgs
    {
        public BlockedEventArgs(SignalChangedEventArgs e)
        {
            // The signal value is copied once here, so later signal changes don't alter these
            // arguments.
            this._value = e.NewSignalState.Value;

        }

        /// <summary>
        /// Set by whoever raises the event. Until then it holds the default, Welding.
        /// </summary>
        public BlockedDomain BlockedDomain
        {
            get { return this._blockedDomain; }
            set { this._blockedDomain = value; }
        }

        public float Value
        {
            get { return this._value; }
        }

        private float _value;
        private BlockedDomain _blockedDomain;
    }
}
