/*
 * Event data carrying the number of the arc system that has just become current.
 */
using System;

namespace DRAVEVIO.Robotics.Processes.Arc
{
	internal class CurrentSystemChangedEvent : EventArgs
	{
		private int _newSysNr;

		public CurrentSystemChangedEvent(int newSystemNr)
		{
			_newSysNr = newSystemNr;
		}

		public int NewSystem
		{
			get
			{
				return _newSysNr;
			}
		}
	}
}
