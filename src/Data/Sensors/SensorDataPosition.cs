/*
 * Groups the three raw sensor sets and names the analog, digital and virtual channels.
 * AnalogSensorSet's indexer and GetValues, and DigitalSensorSet.GetValues, map these enum members
 * onto fields. Because the members carry no explicit values, their declaration order is the order
 * of the values GetValues returns.
 */
using System;

namespace CyvaRex.Data.Sensors
{
    [Serializable]
    public struct RawSensors
    {
        /// <summary>
        /// RawSensors is a struct of three class references, so copying it copies the references
        /// and both copies share the same sets.
        /// </summary>
        public VirtualSensorSet Virtual;
        public AnalogSensorSet Analog;
        public DigitalSensorSet Digital;
    }
    
    [Serializable]
    public enum AnalogSensors
    {
        TangentionalLoad,
        NormalLoad,
        LateralPosition,
        Depth,
        FieldPosition,
        Aux1,
        Aux2,
        /// <summary>
        /// None has no field; the indexer reads it as 0 and ignores writes.
        /// </summary>
        None
    }
   
    public enum DigitalSensors
    {
        PowerAvailableState,
        PowerOnState,
        HeadLeftBumpSensor,
        HeadRightBumpSensor,
        GeneratorLowBumpSensor,
        GeneratorHighBumpSensor,
        HeadIndexInBumpSensor,
        HeadIndexOutBumpSensor,
        FrontPanel1,
        FrontPanel2,
        FrontPanel3,
        RotaryEncoder1,
        RotaryEncoder2,
        Puncture,
        LoadGeneratorSolenoid,
        NormalHeadClampSolenoid,
        FieldHeadClampSolenoid,
        Clamp,
        InterlockEnclosure,
        AirPressure,
        Dust,
        Aux1,
        Aux2,
        /// <summary>
        /// Because None sits between Aux2 and EnergizeMachine, its "N/A" falls 24th of 26 values.
        /// Every other member must match a DigitalSensorSet field name, or GetValues fails at its
        /// reflection lookup.
        /// </summary>
        None,
        EnergizeMachine,
        PowerButtonOff
    }
    
    public enum VirtualSensors
    {
        PortOpen,
        PortName,
        ScriptRunning,
        ScriptName,
        ScriptStep,
        CaptureData,
        DataCaptureReady,
        Status,
        MachineError,
        MachineHaltCode,
        MachineHalted,
        MachineHaltMessage,
        MachineErrorCode,
        MachineErrorMessage,
        Record,
        TestTime,
        IsTesting,
        RecordedTime,
        Contrast,
        SCoF,
        LateralPositionMm,
        Application,
        None
    }
}
