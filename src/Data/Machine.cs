using System;
using System.Collections.Generic;

namespace CyvaRex.Data
{
    /// <summary>
    /// Represents errors that can occur in the machine.
    /// </summary>
    public enum Errors
    {
        /// <summary>
        /// Machine communication error.
        /// </summary>
        Communication,
        /// <summary>
        /// Machine motion hardware error.
        /// </summary>
        MotionController,
        /// <summary>
        /// Generic machine crash occured.
        /// </summary>
        Crash,
        /// <summary>
        /// Machine power fault.
        /// </summary>
        Power,
        /// <summary>
        /// A data acquisition failure has occured.
        /// </summary>
        DataAcquisitionFailure,
        /// <summary>
        /// Operation not capable under current machine state.
        /// </summary>
        NotCapable,
        /// <summary>
        /// No error.
        /// </summary>
        NoError,
        /// <summary>
        /// Machine busy.
        /// </summary>
        MachineBusy,
        /// <summary>
        /// Configuration error.
        /// </summary>
        Configuration,
        /// <summary>
        /// Operation timed out.
        /// </summary>
        OperationTimedOut,
        /// <summary>
        /// Script error.
        /// </summary>
        ScriptError
    }

    /// <summary>
    /// Represents possible machine status.
    /// </summary>
    public enum MachineStatus
    {
        /// <summary>
        /// Machine free for use.
        /// </summary>
        Free,
        /// <summary>
        /// Machine busy.
        /// </summary>
        Busy,
        /// <summary>
        /// Machine disabling.
        /// </summary>
        Disabling,
        /// <summary>
        /// Machine enabling.
        /// </summary>
        Enabling,
        /// <summary>
        /// Machine standby.
        /// </summary>
        Standby,
        /// <summary>
        /// Machine power is off.
        /// </summary>
        PowerOff
    }

    /// <summary>
    /// A default value is LimitSwitchHalt, not NoNotification.
    /// </summary>
    public enum Notifications
    {
        LimitSwitchHalt,
        VirtualLimitHalt,
        SensorLimitHalt,
        InvalidCommand,
        DataAcquisitionHalted,
        DataAcquisitionStarted,
        DataCaptureHalted,
        DataCaptureStarted,
        ScriptStarted,
        ScriptPaused,
        ScriptHalted,
        ScriptContinued,
        ScriptFailure,
        Notification,
        SensorDataCaptured,
        NoNotification,
        ConditionalHalt
    }

    /// <summary>
    /// Describes the operations performed by the machine and their parameters.
    /// </summary>
    public enum Operations
    {
        /// <summary>
        /// Moves the head assembly by the specified amount.
        /// </summary>
        JogHead,
        /// <summary>
        /// Moves the head to the specified index.
        /// </summary>
        IndexHead,
        /// <summary>
        /// Applies the specified load.
        /// </summary>
        ApplyLoad,
        /// <summary>
        /// Performs a linear scratch and records sensor data based on a linear load profile.
        /// </summary>
        ScratchMarWithLinearLoadProfile,
        /// <summary>
        /// Lead-in variant of the linear load profile scratch.
        /// </summary>
        ScratchMarLeadInWithLinearLoadProfile,
        /// <summary>
        /// Performs a linear scratch on a non-linear load profile.
        /// </summary>
        ScratchMarWithLoadProfile,
        /// <summary>
        /// Performs a puncture operation.
        /// </summary>
        Puncture,
        /// <summary>
        /// The reciprocation operations differ only in their stop condition: fixed, a target normal
        /// load, a target tangential load, or puncture.
        /// </summary>
        ReciprocateFixed,
        ReciprocateUntilTargetNormalLoad,
        ReciprocateUntilTargetTangentialLoad,
        ReciprocateUntilPuncture,
        /// <summary>
        /// No testing operation currently running.
        /// </summary>
        NoOperation,
        /// <summary>
        /// Halts the current operation.
        /// </summary>
        HaltOperation,
        /// <summary>
        /// Resets the machine to a non-error state.
        /// </summary>
        ResetMachine,
        /// <summary>
        /// Repeates the last operartion using the last configuration.
        /// </summary>
        RepeatLastOperation
    }

    /// <summary>
    /// Lists the various device drivers are available on the machine.
    /// </summary>
    public enum Drivers
    {
        /// <summary>
        /// Machine mounting column clamp.
        /// </summary>
        ColumnClamp,
        /// <summary>
        /// Linear clamp along the field direction.
        /// </summary>
        FieldClamp,
        /// <summary>
        /// Linear drive along the field direction.
        /// </summary>
        FieldDrive,
        /// <summary>
        /// Linear drive along the lateral direction.
        /// </summary>
        LateralDrive,
        /// <summary>
        /// Linear drive along the normal direction.
        /// </summary>
        LoadDrive,
        /// <summary>
        /// Localized board heat board resistor network.
        /// </summary>
        SampleHeat,
        /// <summary>
        /// Load generator solenoid actuation signal.
        /// </summary>
        LoadAirCylinderSolenoid,
        /// <summary>
        /// Control signal to enable dust vacuum system.
        /// </summary>
        Dust,
        /// <summary>
        /// Pressurized air supply.
        /// </summary>
        AirPressure,
        /// <summary>
        /// Instrument interlock.
        /// </summary>
        Interlock,
        /// <summary>
        /// Auxiliary instrument output channel.
        /// </summary>
        Aux1,
        /// <summary>
        /// Auxiliary instrument output channel.
        /// </summary>
        Aux2,
        /// <summary>
        /// Auxiliary instrument output channel.
        /// </summary>
        Aux3,
        /// <summary>
        /// Machine power output.
        /// </summary>
        Power,
        /// <summary>
        /// AllDrives, AllClamps and Sensor follow the single devices, so adding a device before
        /// them shifts their values.
        /// </summary>
        AllDrives,
        AllClamps,
        Sensor
    }

    
    /// <summary>
    /// Message and Parameters default to null, so handlers must accept both being null.
    /// </summary>
    public delegate void MachineNotificationHandler(Notifications notification, string Message = null, Dictionary<string, object> Parameters = null);
    /// <summary>
    /// Message and the exception default to null. A default Errors value is Communication, not
    /// NoError.
    /// </summary>
    public delegate void MachineErrorHandler(Errors error, string Message = null, Exception e = null);
    /// <summary>
    /// A default MachineStatus is Free.
    /// </summary>
    public delegate void MachineStatusHandler(MachineStatus status);
}
