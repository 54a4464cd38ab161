/*
 * Holds one sample of sensor readings: doubles per analog channel and booleans per digital input.
 * AnalogSensorSet exposes its fields by AnalogSensors through an indexer. DigitalSensorSet reaches
 * its fields by reflection, using each DigitalSensors member's name. Both GetValues methods walk
 * their enum in value order, so enum order and field names together fix the column layout a caller
 * receives.
 */
using System;
using System.Collections.Generic;

namespace CyvaRex.Data.Sensors
{
    /// <summary>
    /// One value per analog channel, addressed by AnalogSensors through the indexer. None has no
    /// backing field: it reads 0 and writes are ignored.
    /// </summary>
    [Serializable]
    public class AnalogSensorSet
    {
        public double TangentionalLoad;
        public double NormalLoad;
        public double LateralPosition;
        public double Depth;
        public double FieldPosition;
        public double Aux1;
        public double Aux2;

        /// <summary>
        /// Returns one string per enum value, in enum order, which is the order of DumpCsv's
        /// Raw_, Tared_ and Scaled_ headers.
        /// </summary>
        public string[] GetValues()
        {
            List<string> val = new List<string>();
            // Enum.GetValues returns members sorted by value, which here is declaration order, so
            // the result has 8 entries and ends with None's "0".
            foreach (AnalogSensors sensor in Enum.GetValues(typeof(AnalogSensors)))
            {
                // The double is formatted with the current culture, so the decimal separator
                // follows the machine's culture settings.
                val.Add(this[sensor].ToString());
            }

            return val.ToArray();
        }

        public double this[AnalogSensors Sensor]
        {
            get
            {
                switch (Sensor)
                {
                    case AnalogSensors.TangentionalLoad:
                        return this.TangentionalLoad;
                    case AnalogSensors.NormalLoad:
                        return this.NormalLoad;
                    case AnalogSensors.LateralPosition:
                        return this.LateralPosition;
                    case AnalogSensors.Depth:
                        return this.Depth;
                    case AnalogSensors.FieldPosition:
                        return this.FieldPosition;
                    case AnalogSensors.Aux1:
                        return this.Aux1;
                    case AnalogSensors.Aux2:
                        return this.Aux2;
                    case AnalogSensors.None:
                        // Returning 0 for None lets loops over every enum member read it without a
                        // special case.
                        return 0;
                    default:
                        // Only reached for a value outside the declared members, such as
                        // (AnalogSensors)99.
                        throw new Exception("Unrecognized sensor: " + Sensor.ToString());
                }
            }
            set
            {
                switch (Sensor)
                {
                    case AnalogSensors.TangentionalLoad:
                        this.TangentionalLoad = value;
                        break;
                    case AnalogSensors.NormalLoad:
                        this.NormalLoad = value;
                        break;
                    case AnalogSensors.LateralPosition:
                        this.LateralPosition = value;
                        break;
                    case AnalogSensors.Depth:
                        this.Depth = value;
                        break;
                    case AnalogSensors.FieldPosition:
                        this.FieldPosition = value;
                        break;
                    case AnalogSensors.Aux1:
                        this.Aux1 = value;
                        break;
                    case AnalogSensors.Aux2:
                        this.Aux2 = value;
                        break;
                    case AnalogSensors.None:
                        // A write to None is discarded without error.
                        break;
                    default:
                        // As in the getter, only an undeclared value reaches this throw.
                        throw new Exception("Unrecognized sensor: " + Sensor.ToString());
                }
            }
        }
    }

    /// <summary>
    /// One state per digital input. Each DigitalSensors name except None matches a public field.
    /// </summary>
    [Serializable]
    public class DigitalSensorSet
    {
        public bool PowerAvailableState;
        public bool PowerOnState;
        public bool HeadLeftBumpSensor;
        public bool HeadRightBumpSensor;
        public bool GeneratorLowBumpSensor;
        public bool GeneratorHighBumpSensor;
        public bool HeadIndexInBumpSensor;
        public bool HeadIndexOutBumpSensor;
        public bool FrontPanel1;
        public bool FrontPanel2;
        public bool FrontPanel3;
        public bool RotaryEncoder1;
        public bool RotaryEncoder2;
        public bool Puncture;
        public bool LoadGeneratorSolenoid;
        public bool NormalHeadClampSolenoid;
        public bool FieldHeadClampSolenoid;
        public bool Clamp;
        public bool InterlockEnclosure;
        public bool AirPressure;
        public bool Dust;
        public bool Aux1;
        public bool Aux2;
        public bool EnergizeMachine;
        public bool PowerButtonOff;

        /// <summary>
        /// Returns one string per enum value, in enum order, which is the order of DumpCsv's
        /// Digital_ headers. None becomes "N/A".
        /// </summary>
        public string[] GetValues()
        {
            List<string> val = new List<string>();
            // Walks all 26 members in value order, including None, so the array lines up with the
            // enum.
            foreach (DigitalSensors sensor in Enum.GetValues(typeof(DigitalSensors)))
            {
                // None is checked first because there is no field of that name. Every other member
                // reads the field of the same name by reflection, and the bool prints as "True" or
                // "False".
                val.Add(sensor == DigitalSensors.None ? "N/A" : typeof(DigitalSensorSet).GetField(sensor.ToString()).GetValue(this).ToString());
            }

            return val.ToArray();
        }
    }
}
