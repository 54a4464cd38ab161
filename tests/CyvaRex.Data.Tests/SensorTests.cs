/*
 * Tests SensorData capture and taring, the analog and virtual sensor limits, and the sensor sets'
 * indexers and string output. Readings wraps voltages as RawSensors with only NormalLoad set.
 * NewSensorData builds a SensorData whose NormalLoad scales as 2 V + 1, with a tare window of 4
 * records. The capture tests call DataAcquisition(true) and then StartDataCapture before Append,
 * because readings appended without acquisition are not captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaRex.Data;
using CyvaRex.Data.Sensors;
using Xunit;

public class SensorTests
{
    static List<RawSensors> Readings(params double[] volts)
    {
        return volts.Select(v => new RawSensors { Analog = new AnalogSensorSet { NormalLoad = v }, Virtual = new VirtualSensorSet() }).ToList();
    }

    static SensorData NewSensorData()
    {
        // NormalLoad scales as 2 V + 1; a tare window of 4 records.
        return new SensorData(10, 1, 100, 4, new Dictionary<AnalogSensors, Scale> { { AnalogSensors.NormalLoad, new Scale(2, 1) } });
    }

    [Fact]
    public void Append_ScalesTaresAndCompletesTheTare()
    {
        var data = NewSensorData();
        var tares = new List<double>();
        data.TareComplete += tare => tares.Add(tare.NormalLoad);
        data.DataAcquisition(true);
        // With a null argument every appended record lands in Captured, as the four-entry checks
        // below show.
        data.StartDataCapture(null);

        // Three records leave the window unfilled, so TareComplete has not fired and Validate is
        // false.
        data.Append(Readings(1, 2, 3));
        Assert.Empty(tares);
        Assert.False(data.Validate());

        // The fourth record fills the window: it is tared with the running tare (3 + 5 + 7) / 4.
        data.Append(Readings(4));
        Assert.Equal(new[] { 3.0, 5, 7, 9 }, data.Captured.Select(s => Math.Round(s.Scaled.NormalLoad, 9)));
        Assert.Equal(new[] { 3.0, 5, 7, 5.25 }, data.Captured.Select(s => Math.Round(s.Tared.NormalLoad, 9)));
        // TareComplete reports the mean of all four scaled values: (3 + 5 + 7 + 9) / 4 = 6.
        Assert.Equal(new[] { 6.0 }, tares.Select(t => Math.Round(t, 9)));
        Assert.True(data.Validate());

        data.Append(Readings(0));
        // Later records subtract the completed tare, so 0 V scales to 1 and tares to 1 - 6 = -5.
        Assert.Equal(1 - 6.0, data.Captured.Last().Tared.NormalLoad, 9);
        Assert.True(data.Validate());
        Assert.Single(tares);

        // Tare() restarts the window, so Validate is false again until four more records arrive.
        // Each 5 V reading scales to 11, which gives a second tare of 11.
        data.Tare();
        Assert.False(data.Validate());
        data.Append(Readings(5, 5, 5, 5));
        Assert.Equal(new[] { 6.0, 11 }, tares.Select(t => Math.Round(t, 9)));
    }

    [Fact]
    public void StartDataCapture_KeepsEveryFourthRecordOnlyWhileAcquiring()
    {
        // Without DataAcquisition(true), StartDataCapture keeps nothing.
        var idle = NewSensorData();
        idle.StartDataCapture(25);
        idle.Append(Readings(1, 2, 3));
        Assert.Empty(idle.Captured);

        var data = NewSensorData();
        data.DataAcquisition(true);
        data.StartDataCapture(25);
        // Kept records follow one count across both Append calls: readings 0, 4 and 8 scale to 1,
        // 9 and 17.
        data.Append(Readings(0, 1, 2, 3, 4, 5));
        data.Append(Readings(6, 7, 8, 9, 10));
        Assert.Equal(new[] { 1.0, 9, 17 }, data.Captured.Select(s => Math.Round(s.Scaled.NormalLoad, 9)));

        // After StopDataCapture, further readings are not captured.
        data.StopDataCapture();
        data.Append(Readings(11));
        Assert.Equal(3, data.Captured.Count);
    }

    [Fact]
    public void AnalogSensorLimit_IsAnInclusiveBand()
    {
        // A Greater check given to AnalogSensorLimit reads back as Equivalent, and the limit
        // becomes the band 5 ± 0.5 with both ends valid.
        var limit = new AnalogSensorLimit(5, ConditionCheck.Greater, 0.5);
        Assert.Equal(ConditionCheck.Equivalent, limit.Check);
        Assert.True(limit.Valid(4.5));
        Assert.True(limit.Valid(5.5));
        Assert.False(limit.Valid(5.51));
        Assert.False(limit.Valid(4.49));
        // Max and Min with an argument clamp only toward the band's upper or lower end, while
        // TruncateValue clamps on both sides.
        Assert.Equal(5.5, limit.Max());
        Assert.Equal(5.5, limit.Max(6.0));
        Assert.Equal(5.2, limit.Max(5.2));
        Assert.Equal(4.5, limit.Min());
        Assert.Equal(4.5, limit.Min(4.0));
        Assert.Equal(5.5, limit.TruncateValue(6.0));
        Assert.Equal(4.5, limit.TruncateValue(4.0));
        Assert.Equal(5.2, limit.TruncateValue(5.2));
    }

    [Fact]
    public void VirtualSensorLimit_HasNoBand()
    {
        // VirtualSensorLimit also turns Less into Equivalent, but it accepts any value, and Max,
        // Min and TruncateValue all return the set value 5.
        var limit = new VirtualSensorLimit(5, ConditionCheck.Less, 0.5);
        Assert.Equal(ConditionCheck.Equivalent, limit.Check);
        Assert.True(limit.Valid(100.0));
        Assert.Equal(5.0, limit.Max(6.0));
        Assert.Equal(5.0, limit.Min(4.0));
        Assert.Equal(5.0, limit.TruncateValue(100.0));
    }

    [Fact]
    public void SensorSets_RoundTripThroughTheIndexersInEnumOrder()
    {
        var analog = new AnalogSensorSet();
        // Each analog sensor is set to its enum value plus one, and GetValues lists them in enum
        // order. The eighth entry still reads 0, and LateralPosition is the third sensor.
        foreach (AnalogSensors sensor in Enum.GetValues(typeof(AnalogSensors)))
            analog[sensor] = (int)sensor + 1;
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "0" }, analog.GetValues());
        Assert.Equal(3.0, analog.LateralPosition);

        var virtualSet = new VirtualSensorSet { PortName = "COM3", Record = 7, SCoF = 0.25, IsTesting = true, Status = MachineStatus.Busy };
        // The copy is independent: changing Record afterwards leaves the copy at 7.
        var copy = virtualSet.Copy();
        virtualSet.Record = 8;
        string[] values = copy.GetValues();
        Assert.Equal(Enum.GetValues(typeof(VirtualSensors)).Length, values.Length);
        Assert.Equal("COM3", values[(int)VirtualSensors.PortName]);
        Assert.Equal("7", values[(int)VirtualSensors.Record]);
        Assert.Equal("0.25", values[(int)VirtualSensors.SCoF]);
        Assert.Equal("True", values[(int)VirtualSensors.IsTesting]);
        Assert.Equal("Busy", values[(int)VirtualSensors.Status]);
        // An unset ScriptName prints as an empty string and None prints as N/A. SensorType reports
        // the field's type.
        Assert.Equal("", values[(int)VirtualSensors.ScriptName]);
        Assert.Equal("N/A", values[(int)VirtualSensors.None]);
        Assert.Equal(typeof(double), copy.SensorType(VirtualSensors.SCoF));

        // Digital flags print as True or False, and None prints as N/A.
        string[] digital = new DigitalSensorSet { Puncture = true, PowerButtonOff = true }.GetValues();
        Assert.Equal(Enum.GetValues(typeof(DigitalSensors)).Length, digital.Length);
        Assert.Equal("True", digital[(int)DigitalSensors.Puncture]);
        Assert.Equal("True", digital[(int)DigitalSensors.PowerButtonOff]);
        Assert.Equal("False", digital[(int)DigitalSensors.Aux2]);
        Assert.Equal("N/A", digital[(int)DigitalSensors.None]);
    }
}
