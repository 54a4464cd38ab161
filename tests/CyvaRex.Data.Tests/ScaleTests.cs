/*
 * Tests Scale in four ways: linear scales built from a slope and offset, scales built from two
 * voltage readings, depth calibration, and a BinaryFormatter round trip. TwoReadings adds readings
 * at -5 V and +5 V and calls Process before any value is asked for. The two-reading cases also
 * check that the line keeps its slope beyond the readings.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CyvaRex.Data.Sensors;
using Xunit;

public class ScaleTests
{
    /// <summary>
    /// A scale through the readings (-5 V, atMinus5) and (5 V, atPlus5).
    /// </summary>
    static Scale TwoReadings(double atMinus5, double atPlus5)
    {
        var scale = new Scale();
        scale.AddReading(-5, atMinus5);
        scale.AddReading(5, atPlus5);
        scale.Process();
        return scale;
    }

    [Fact]
    public void ScaleValue_FollowsTheLineAndItsExtendedEnds()
    {
        // This scale maps volts as 2 V + 1, so 5 V gives 11 and 12 V gives 25.
        var line = new Scale(2, 1);
        Assert.Equal(11, line.ScaleValue(5), 9);
        Assert.Equal(25, line.ScaleValue(12), 9);

        var rising = TwoReadings(0, 10);
        // The rising scale has three segments: the line between the readings plus one extension
        // past each end. At a slope of 1 per volt, -10 V gives -5, 0 V gives 5 and 10 V gives 15.
        Assert.Equal(3, rising.Segments.Count);
        Assert.Equal(-5, rising.ScaleValue(-10), 9);
        Assert.Equal(5, rising.ScaleValue(0), 9);
        Assert.Equal(15, rising.ScaleValue(10), 9);

        // When the readings fall, the extensions keep the negative slope, so the far ends swap.
        var falling = TwoReadings(10, 0);
        Assert.Equal(15, falling.ScaleValue(-10), 9);
        Assert.Equal(-5, falling.ScaleValue(10), 9);
    }

    [Fact]
    public void ProcessDepthCalibration_NeedsThreeReadingsWithAZero_AndGivesThemBack()
    {
        var scale = new Scale();
        scale.AddReading(0.5, 0.0);
        scale.AddReading(1, 0.001);
        // Two readings are too few, and adding a third lets calibration succeed.
        Assert.False(scale.ProcessDepthCalibration());

        scale.AddReading(3, 0.003);
        Assert.True(scale.ProcessDepthCalibration());
        Assert.True(scale.Scaled);
        // 25.4 um per volt from the zero at 0.5 V.
        Assert.Equal(0, scale.ScaleValue(0.5), 9);
        Assert.Equal(12.7, scale.ScaleValue(1), 9);
        Assert.Equal(63.5, scale.ScaleValue(3), 9);

        var noZero = new Scale();
        noZero.AddReading(1, 0.001);
        noZero.AddReading(2, 0.002);
        noZero.AddReading(3, 0.003);
        // Three readings on a straight line still fail when none of them is 0.0.
        Assert.False(noZero.ProcessDepthCalibration());
    }

    [Fact]
    public void BinaryFormatter_KeepsTheScale()
    {
        var scale = TwoReadings(0, 10);

        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, scale);
        stream.Position = 0;
        var back = (Scale)new BinaryFormatter().Deserialize(stream);

        // The voltages cover the span between the readings and both extended ends.
        foreach (double volts in new[] { -10.0, -2.5, 0, 7.5, 10 })
            Assert.Equal(scale.ScaleValue(volts), back.ScaleValue(volts));
    }
}
