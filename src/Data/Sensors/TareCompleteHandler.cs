namespace CyvaRex.Data.Sensors
{
    /// <summary>
    /// Raised with the tare values once a tare completes.
    /// </summary>
    public delegate void TareCompleteHandler(AnalogSensorSet Tare);
}
