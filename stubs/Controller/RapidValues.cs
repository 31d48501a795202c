// Stand-in for the robot controller's SDK: RAPID value objects (num, bool, pos and any other type as literal text).
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>A RAPID num.</summary>
    public struct Num : IRapidData
    {
        private double _value;

        internal Num(double value)
        {
            _value = value;
        }

        public void FillFromNum(double value)
        {
            _value = value;
        }

        public void FillFromString(string newValue)
        {
            if (!double.TryParse(newValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _value))
            {
                throw new GeneralException("'" + newValue + "' is not a num");
            }
        }

        public override string ToString()
        {
            return Format(_value);
        }

        /// <summary>RAPID text of a num: integral values without decimals, others with up to 6 significant digits.</summary>
        internal static string Format(double value)
        {
            if (value == Math.Floor(value) && Math.Abs(value) < 1e9)
            {
                return ((long)value).ToString(CultureInfo.InvariantCulture);
            }
            return value.ToString("G6", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A RAPID bool.</summary>
    public struct Bool : IRapidData
    {
        private bool _value;

        internal Bool(bool value)
        {
            _value = value;
        }

        public void FillFromBool(bool value)
        {
            _value = value;
        }

        public void FillFromString(string newValue)
        {
            string text = (newValue ?? "").Trim().ToUpperInvariant();
            if (text != "TRUE" && text != "FALSE")
            {
                throw new GeneralException("'" + newValue + "' is not a bool");
            }
            _value = text == "TRUE";
        }

        public override string ToString()
        {
            return _value ? "TRUE" : "FALSE";
        }
    }

    /// <summary>A RAPID pos [x,y,z].</summary>
    public struct Pos : IRapidData
    {
        public float X;
        public float Y;
        public float Z;

        public void FillFromString(string newValue)
        {
            string[] parts = (newValue ?? "").Trim().TrimStart('[').TrimEnd(']').Split(',');
            float x, y, z;
            if (parts.Length != 3
                || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                throw new GeneralException("'" + newValue + "' is not a pos");
            }
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return "[" + Num.Format(X) + "," + Num.Format(Y) + "," + Num.Format(Z) + "]";
        }
    }

    /// <summary>The value of a datum or item of any other type (strings, records, arrays): its literal text.</summary>
    internal sealed class RapidValue : IRapidData
    {
        private readonly ControllerState _state;
        private readonly string _type;
        private readonly int[] _dims;
        private string _text;

        internal RapidValue(ControllerState state, string type, int[] dims, string text)
        {
            _state = state;
            _type = type;
            _dims = dims;
            _text = text;
        }

        /// <summary>Parses a literal of this value's type; a malformed one throws a GeneralException.</summary>
        public void FillFromString(string newValue)
        {
            _text = ControllerState.Format(_state.Check(_type, _dims, 0, ControllerState.Parse(newValue)));
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
