/*
 * Tests for converting a legacy VSA scratch project into `ScratchLegacy` files keyed by scratch
 * name. Each scratch is built in memory from linear series, so every converted record can be
 * checked against a simple formula. The tests cover field mapping, a scratch window clamped at the
 * data's edges, and rejection of duplicate names.
 */
using System;
using System.Linq;
using CyvaRex.Data.Format.Converter;
using VSA;
using Xunit;

public class LegacyVsaTests
{
    /// <summary>
    /// The offset is added to both loads so that two scratches convert to different values. XPos
    /// stays at 0 until row `start` and then grows by 1 per row, which puts the scratch start at
    /// that row.
    /// </summary>
    static Scratch NewScratch(string name, double offset, int rows = 20, int start = 4)
    {
        var series = new ScratchSeries
        {
            ZLoad = Enumerable.Range(0, rows).Select(i => 2.0 + offset).ToArray(),
            XLoad = Enumerable.Range(0, rows).Select(i => 0.1 * i + offset).ToArray(),
            ZPos = Enumerable.Range(0, rows).Select(i => -0.5 * i).ToArray(),
            XPos = Enumerable.Range(0, rows).Select(i => Math.Max(0.0, i - start)).ToArray(),
        };
        // At 10 Hz and 10 mm/s one record covers 1 mm, so the 8 mm mark spans 8 records.
        return new Scratch
        {
            scratchName = name,
            MeanNormalLoadAtStart = 2.5,
            scratchData = new ScratchData { rate = 10, velocity = 10, tipWidth = 0.4, lengthmm = 8, data = series },
        };
    }

    [Fact]
    public void ConvertData_MakesOneRecordPerScratch()
    {
        var project = new ScratchProject();
        project.scratches.Add(NewScratch("first", 0));
        project.scratches.Add(NewScratch("second", 1));

        var converted = LegacyVsaToScratchLegacy.ConvertData(project);

        Assert.Equal(new[] { "first", "second" }, converted.Keys.OrderBy(k => k));
        var second = converted["second"];
        Assert.Equal(20, second.Data.Count);
        Assert.Equal(10, second.Parameters.CaptureRateHz);
        Assert.Equal(10, second.Parameters.VelocityMmPerS);
        Assert.Equal(8, second.Parameters.Mark.LengthMm);
        // The stylus radius is taken from the legacy `tipWidth`.
        Assert.Equal(0.4, second.Parameters.Stylus.Dimensions["radius"]);
        // The legacy `MeanNormalLoadAtStart` becomes `NormalLoadAtVisibility`.
        Assert.Equal(2.5, second.NormalLoadAtVisibility);
        Assert.True(second.ScratchFound);
        Assert.Equal(4, second.Parameters.StartDataPoint);
        for (int i = 0; i < 20; i++)
        {
            var record = second.Data[i];
            Assert.Equal(i, record.Raw.Virtual.Record);
            // The raw normal load is ZLoad, which is 2.0 plus the scratch's offset of 1.
            Assert.Equal(3.0, record.Raw.Analog.NormalLoad);
            Assert.Equal(0.1 * i + 1, record.Scaled.TangentionalLoad);
            Assert.Equal(-0.5 * i, record.Raw.Analog.Depth);
            Assert.Equal(Math.Max(0.0, i - 4), record.Scaled.LateralPosition);
            Assert.Equal(i >= 4 && i < 12, record.Raw.Virtual.IsTesting);
            // Lateral position is records past the start, divided by the rate and multiplied by
            // the velocity. Record 6 gives 2 / 10 * 10 = 2 mm.
            Assert.Equal((i - 4) / 10.0 * 10, record.Raw.Virtual.LateralPositionMm, 12);
        }
    }

    [Fact]
    public void ConvertData_KeepsTheScratchWindowInsideTheData()
    {
        var project = new ScratchProject();
        // With start -1, XPos is positive from row 0, so the window is clamped to record 0.
        project.scratches.Add(NewScratch("early", 0, start: -1));
        project.scratches.Add(NewScratch("short", 0, rows: 5));

        var converted = LegacyVsaToScratchLegacy.ConvertData(project);

        Assert.Equal(0, converted["early"].Parameters.StartDataPoint);
        Assert.Equal(Enumerable.Range(0, 20).Select(i => i < 8), converted["early"].Data.Select(r => r.Raw.Virtual.IsTesting));
        // A scratch shorter than its mark still converts with all 5 of its rows.
        Assert.Equal(5, converted["short"].Data.Count);
    }

    [Fact]
    public void ConvertData_RejectsTwoScratchesOfOneName()
    {
        var project = new ScratchProject();
        project.scratches.Add(NewScratch("same", 0));
        project.scratches.Add(NewScratch("same", 1));

        // Two scratches with one name make the whole conversion throw rather than keep one of
        // them.
        Assert.Throws<ArgumentException>(() => LegacyVsaToScratchLegacy.ConvertData(project));
    }
}
