/*
 * Tests for the Gen5 text reader, which loads header parameters, tare values and records, then
 * finds the scratch window inside the data. The tests also cover the other operations on a loaded
 * file: format checks, SCoF statistics, smoothing, CSV export, binary serialization and label
 * parsing. Most tests start from `Gen5Sample.Read`, which returns a loaded `Scratch4` and the path
 * of its source file. Later files are written beside that source file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CyvaRex.Data.Format;
using CyvaRex.Data.Sensors;
using Xunit;

public class Gen5FileTests
{
    [Fact]
    public void ReadFile_ReadsHeaderTaresAndRecords()
    {
        // The expected values below come from the sample writer's row functions, so the reader is
        // checked against how the rows were generated rather than against stored numbers.
        var file = Gen5Sample.Read(out string path);

        Assert.Null(file.ReadError);
        Assert.Equal(new DateTime(2026, 3, 4, 10, 20, 30), file.Parameters.Date);
        Assert.Equal(4.1f, file.Version);
        Assert.Equal(1.5, file.Parameters.StartLoadN);
        Assert.Equal(10, file.Parameters.EndLoadN);
        Assert.Equal(3, file.Parameters.Mhc);
        Assert.Equal(10, file.Parameters.CaptureRateHz);
        Assert.Equal(8, file.Parameters.Mark.LengthMm);
        Assert.Equal(1, file.Parameters.PointsPerMm);
        Assert.Equal(8, file.Parameters.DataPoints);
        // Tare values are compared in the order tangential, normal, depth, lateral, which is the
        // order 0.1 to 0.4 was written in.
        Assert.Equal(new[] { 0.1, 0.2, 0.3, 0.4 }, new[] { file.Tare.Scaled.TangentionalLoad, file.Tare.Scaled.NormalLoad, file.Tare.Scaled.Depth, file.Tare.Scaled.LateralPosition });

        Assert.Equal(Gen5Sample.Rows, file.Data.Count);
        Assert.True(file.ScratchFound);
        Assert.Equal(Gen5Sample.Start, file.Parameters.StartDataPoint);
        // With 8 mm at 1 point per mm the window holds 8 records from the start record. For
        // example, record 7 is testing and sits at 7 - 4 = 3 mm, while record 2 sits at -2 mm.
        for (int i = 0; i < Gen5Sample.Rows; i++)
        {
            var record = file.Data[i];
            Assert.Equal(Gen5Sample.XLoad(i), record.Scaled.TangentionalLoad, 12);
            Assert.Equal(Gen5Sample.XPos(i), record.Scaled.LateralPosition);
            Assert.Equal(Gen5Sample.ZPos(i), record.Scaled.Depth);
            // SCoF is the tangential load divided by the normal load. The normal load is 2.0 in
            // every record, so SCoF is half of XLoad.
            Assert.Equal(Gen5Sample.XLoad(i) / 2.0, record.Raw.Virtual.SCoF, 12);
            Assert.Equal(i, record.Raw.Virtual.Record);
            Assert.Equal(i >= 4 && i < 12, record.Raw.Virtual.IsTesting);
            Assert.Equal(i - 4, record.Raw.Virtual.LateralPositionMm, 12);
        }
    }

    [Fact]
    public void ReadFile_KeepsTheScratchWindowInsideTheData()
    {
        // The X position reaches a quarter of the length at row 1, before a quarter of the mark's
        // 8 records, so the window starts at record 0.
        var early = new Scratch4();
        // With `start: -1` the X position is already past zero at row 0.
        early.ReadFile(Gen5Sample.Write(Gen5Sample.NewFolder(), start: -1));
        Assert.True(early.DataLoaded, early.ReadError);
        Assert.True(early.ScratchFound);
        Assert.Equal(0, early.Parameters.StartDataPoint);
        // Clamped to record 0, the window covers records 0 to 7 and keeps its full length of 8.
        Assert.Equal(Enumerable.Range(0, Gen5Sample.Rows).Select(i => i < 8), early.Data.Select(r => r.Raw.Virtual.IsTesting));

        // Fewer records than the mark holds: no scratch, but the file loads.
        var shorter = new Scratch4();
        // The second argument sets the number of rows. Five rows are fewer than the 8 records the
        // mark needs.
        shorter.ReadFile(Gen5Sample.Write(Gen5Sample.NewFolder(), 5));
        Assert.True(shorter.DataLoaded, shorter.ReadError);
        Assert.False(shorter.ScratchFound);
        Assert.Equal(5, shorter.Data.Count);
    }

    [Fact]
    public void CheckFormatAndReadFile_RejectOtherAndMissingFiles()
    {
        string folder = Gen5Sample.NewFolder();
        string other = Path.Combine(folder, "other.txt");
        File.WriteAllText(other, "Date of Test: 2026-03-04");
        var file = new Scratch4();

        // `CheckFormat` accepts the written sample. It rejects a text file whose only content is a
        // date line, and it rejects a path that does not exist without throwing.
        Assert.True(file.CheckFormat(Gen5Sample.Write(folder)));
        Assert.False(file.CheckFormat(other));
        Assert.False(file.CheckFormat(Path.Combine(folder, "missing.txt")));

        // Reading a missing file does not throw. It leaves `DataLoaded` false and sets this exact
        // message in `ReadError`.
        file.ReadFile(Path.Combine(folder, "missing.txt"));
        Assert.False(file.DataLoaded);
        Assert.Equal("File could not be found.", file.ReadError);
    }

    [Fact]
    public void ScofStatistics_OverTheScratchWindow()
    {
        var file = Gen5Sample.Read(out _);
        // 8 records from record 4; the window skips the first 8/5 + 8/10 = 1 of them.
        double[] scof = Enumerable.Range(5, 7).Select(i => Gen5Sample.XLoad(i) / 2.0).ToArray();
        // The mean runs over records 5 to 11, which is the 8-record window minus its first record.
        double mean = scof.Average();

        Assert.Equal(mean, file.CalculateScofMean(), 12);
        // This is the sample standard deviation. Seven values give a divisor of 7 - 1 = 6.
        Assert.Equal(Math.Sqrt(scof.Sum(v => (v - mean) * (v - mean)) / 6), file.CalculateScofStdDev(mean), 12);
    }

    [Fact]
    public void Smooth_WindowAverageKeepsEdgesAndConstants_ExponentialChangesNothing()
    {
        var file = Gen5Sample.Read(out _);
        // Half-window 1 mm at 1 record per mm: Width 3, so records 5 to 10 change, each to the
        // mean of its unsmoothed neighbours.
        file.Smooth(DataSmoothing.WindowAverage, 1.0);

        // Each smoothed depth is the mean of three unsmoothed depths. For example, record 5
        // becomes (ZPos(4) + ZPos(5) + ZPos(6)) / 3.
        for (int i = 5; i <= 10; i++)
            Assert.Equal((Gen5Sample.ZPos(i - 1) + Gen5Sample.ZPos(i) + Gen5Sample.ZPos(i + 1)) / 3.0, file.Data[i].Scaled.Depth, 12);
        // The window edges (records 4 and 11) and records outside the window keep their original
        // depth.
        foreach (int i in new[] { 0, 3, 4, 11, 12, 19 })
            Assert.Equal(Gen5Sample.ZPos(i), file.Data[i].Scaled.Depth);
        // Normal load is 2.0 everywhere, so averaging it changes nothing.
        Assert.All(file.Data, record => Assert.Equal(2.0, record.Scaled.NormalLoad, 12));

        var other = Gen5Sample.Read(out _);
        // Exponential smoothing with a factor of 1.0 leaves every depth exactly as read.
        other.Smooth(DataSmoothing.Exponential, 1.0);
        Assert.Equal(Enumerable.Range(0, Gen5Sample.Rows).Select(Gen5Sample.ZPos), other.Data.Select(r => r.Scaled.Depth));
    }

    [Fact]
    public void DumpCsv_WritesSectionsOfTheFirstRecordAndScaledValues()
    {
        var file = Gen5Sample.Read(out string path);
        string csv = Path.ChangeExtension(path, "csv");
        file.DumpCsv(csv);

        string[] lines = File.ReadAllLines(csv);
        // The export has one header line followed by one line per record.
        Assert.Equal(Gen5Sample.Rows + 1, lines.Length);
        string[] header = lines[0].Split(',');
        // Every line has as many columns as the header, so no section is missing from any row.
        Assert.All(lines, line => Assert.Equal(header.Length, line.Split(',').Length));
        foreach (string section in new[] { "Raw_", "Virtual_", "Digital_", "Tared_", "Scaled_" })
            Assert.Contains(header, h => h.StartsWith(section));
        // The scaled section comes last and has one column per `AnalogSensors` name, eight in all.
        Assert.Equal("Scaled_" + string.Join(",Scaled_", Enum.GetNames(typeof(AnalogSensors))), string.Join(",", header.Skip(header.Length - 8)));
        for (int i = 0; i < Gen5Sample.Rows; i++)
            Assert.EndsWith("," + string.Join(",", file.Data[i].Scaled.GetValues()), lines[i + 1]);

        // Only the sets of the first record get a section, the raw analog one too.
        var partial = new ScratchLegacy { Data = new List<SensorSet> { new SensorSet { Scaled = new AnalogSensorSet { Depth = 7 } } } };
        partial.DumpCsv(csv);
        lines = File.ReadAllLines(csv);
        Assert.Equal("Scaled_" + string.Join(",Scaled_", Enum.GetNames(typeof(AnalogSensors))), lines[0]);
        // Depth is the fourth analog column, so 7 lands in the fourth position and every unset
        // value prints as 0.
        Assert.Equal("0,0,0,7,0,0,0,0", lines[1]);

        string none = Path.Combine(Path.GetDirectoryName(path), "none.csv");
        // A file with no records writes no CSV at all.
        new Scratch4().DumpCsv(none);
        Assert.False(File.Exists(none));
    }

    [Fact]
    public void Serialize_WritesSdf4AndSdfThatReadBack()
    {
        var file = Gen5Sample.Read(out string path);
        // `Scratch4` writes its binary copy beside the source file with the extension changed to
        // `sdf4`.
        file.Serialize(path);
        Scratch4 back4;
        using (var stream = File.OpenRead(Path.ChangeExtension(path, "sdf4")))
            back4 = (Scratch4)new BinaryFormatter().Deserialize(stream);
        Assert.Equal(file.Parameters.Date, back4.Parameters.Date);
        Assert.Equal(file.Parameters.StartDataPoint, back4.Parameters.StartDataPoint);
        // SCoF is compared per record to show that derived virtual values survive the round trip.
        Assert.Equal(file.Data.Select(r => r.Raw.Virtual.SCoF), back4.Data.Select(r => r.Raw.Virtual.SCoF));

        // A `Scratch3` built from the same parameters and records writes an `sdf` file, and its
        // `Format` reads back as "Scratch3".
        var file3 = new Scratch3 { Parameters = file.Parameters };
        file3.Data.AddRange(file.Data);
        file3.Serialize(path);
        Scratch3 back3;
        using (var stream = File.OpenRead(Path.ChangeExtension(path, "sdf")))
            back3 = (Scratch3)new BinaryFormatter().Deserialize(stream);
        Assert.Equal("Scratch3", back3.Format);
        Assert.Equal(file.Parameters.Mark.LengthMm, back3.Parameters.Mark.LengthMm);
        Assert.Equal(file.Data.Select(r => r.Scaled.Depth), back3.Data.Select(r => r.Scaled.Depth));
    }

    [Fact]
    public void TryParse_SkipsTheLabelAndFallsBackToTheDefault()
    {
        var file = new Scratch4();
        // The second argument is the index where parsing starts, so the "Speed:" label is skipped.
        // The leading space and trailing comma still parse to 12.5.
        Assert.Equal(12.5, file.TryParse("Speed: 12.5,", 6, -1d));
        Assert.Equal(-1d, file.TryParse("Speed: fast", 6, -1d));
        // The default's type sets the result type. Here an int default is returned because "n/a"
        // does not parse.
        Assert.Equal(7, file.TryParse("n/a", 0, 7));
    }
}
