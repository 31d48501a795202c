// Stand-in for the robot controller's SDK: the motion system and its mechanical units.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    public class MotionSystem : IDisposable
    {
        private readonly ControllerState _state;

        internal MotionSystem(ControllerState state)
        {
            _state = state;
        }

        public MechanicalUnitCollection GetMechanicalUnits()
        {
            List<MechanicalUnit> units = new List<MechanicalUnit>();
            lock (_state.Lock)
            {
                foreach (string[] unit in _state.MechanicalUnits)
                {
                    units.Add(new MechanicalUnit(unit[0], unit[1]));
                }
            }
            return new MechanicalUnitCollection(units);
        }

        public void Dispose()
        {
        }
    }

    public class MechanicalUnitCollection : IEnumerable
    {
        private readonly List<MechanicalUnit> _units;

        internal MechanicalUnitCollection(List<MechanicalUnit> units)
        {
            _units = units;
        }

        public IEnumerator GetEnumerator()
        {
            return _units.GetEnumerator();
        }
    }

    public class MechanicalUnit : IDisposable
    {
        internal MechanicalUnit(string name, string task)
        {
            Name = name;
            Task = task;
        }

        public string Name { get; private set; }

        /// <summary>The motion task that moves this unit.</summary>
        public string Task { get; private set; }

        public void Dispose()
        {
        }
    }
}
