/*
 * Declares analog units, with None and Any as extra options, and a serializable low-to-high range.
 */
using System;

namespace CyvaRex.Data.Sensors
{
    public enum AnalogSensorUnit
    {
        Grams,
        Millimeters,
        Newtons,
        Volts,
        Celsius,
        Candela,
        None,
        Any
    }

    [Serializable]
    public struct AnalogSensorRange
    {
        public double Low;
        public double High;
    }
}
