/*
 * Tests for the `Scratch5` mark format, its compression helpers and the SQLite project file. A
 * Gen5 mark is written as a compressed `scratch5` file and read back through `CheckFormat`, which
 * loads the data as well as checking it. Separate tests pin down the length prefix that `Compress`
 * writes and the tables that a new project database contains.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using CyvaRex;
using CyvaRex.Data.Format;
using Xunit;

public class Scratch5Tests
{
    [Fact]
    public void SerializeAndCheckFormat_RoundTripTheMark()
    {
        var gen5 = Gen5Sample.Read(out string gen5Path);
        gen5.Parameters.Name = "mark 1";
        gen5.Parameters.Stylus = new Styli { Name = "ball", Dimensions = new Dictionary<string, double> { { "radius", 0.4 } } };
        string folder = Path.GetDirectoryName(gen5Path);
        string path = Path.Combine(folder, "mark.scratch5");
        // Name and stylus are set before serializing so their round trip can be checked.
        new Scratch5 { Parameters = gen5.Parameters, Data = gen5.Data, Tare = gen5.Tare }.Serialize(path);

        // The reader is held as a `DataFile` so the checks go through the base type.
        DataFile loaded = new Scratch5();
        // A successful `CheckFormat` also leaves the file loaded.
        Assert.True(loaded.CheckFormat(path));
        Assert.True(loaded.DataLoaded);
        Assert.Equal("Scratch5", loaded.Format);
        Assert.Equal(gen5.Parameters.Date, loaded.Parameters.Date);
        Assert.Equal(gen5.Parameters.VelocityMmPerS, loaded.Parameters.VelocityMmPerS);
        Assert.Equal(gen5.Parameters.CaptureRateHz, loaded.Parameters.CaptureRateHz);
        Assert.Equal(gen5.Parameters.StartLoadN, loaded.Parameters.StartLoadN);
        Assert.Equal(gen5.Parameters.Mark, loaded.Parameters.Mark);
        Assert.Equal("mark 1", loaded.Parameters.Name);
        Assert.Equal(0.4, loaded.Parameters.Stylus.Dimensions["radius"]);
        Assert.Equal(gen5.Tare.Scaled.Depth, loaded.Tare.Scaled.Depth);
        Assert.Equal(gen5.Data.Select(r => r.Scaled.Depth), loaded.Data.Select(r => r.Scaled.Depth));
        Assert.Equal(gen5.Data.Select(r => r.Raw.Virtual.IsTesting), loaded.Data.Select(r => r.Raw.Virtual.IsTesting));

        // After the start is reset to -1, reading `ScratchFound` searches the data again and
        // restores the sample's start record.
        loaded.Parameters.StartDataPoint = -1;
        Assert.True(loaded.ScratchFound);
        Assert.Equal(Gen5Sample.Start, loaded.Parameters.StartDataPoint);

        string other = Path.Combine(folder, "other.scratch5");
        // This is a validly compressed file whose content is not a mark, so it is rejected.
        DataFile.CompressStringToFile(other, "not a mark");
        Assert.False(new Scratch5().CheckFormat(other));
    }

    [Fact]
    public void Compress_PrefixesTheUncompressedLength()
    {
        byte[] input = Encoding.ASCII.GetBytes("abcabcabcabc");
        byte[] packed = DataFile.Compress(input);

        // The first four bytes hold the uncompressed length in `BitConverter` byte order. For this
        // input that length is 12.
        Assert.Equal(BitConverter.GetBytes(input.Length), packed.Take(4));
        Assert.Equal(input, DataFile.Decompress(packed));
    }

    [Fact]
    public void ProjectSerialize_CreatesTheSchema()
    {
        // `FileName` has no extension; `Serialize` creates the file with ".sp5" appended.
        var project = new Scratch5Project { FileName = Path.Combine(Gen5Sample.NewFolder(), "project") };
        project.Serialize();

        Assert.True(File.Exists(project.FileName + ".sp5"));
        var tables = new List<string>();
        // Only user tables are listed, with SQLite's internal tables excluded. They are sorted by
        // name so the list can be compared with a fixed array.
        using (var cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name", project.Database))
        using (var reader = cmd.ExecuteReader())
            while (reader.Read())
                tables.Add(reader.GetString(0));
        // Closing releases the database file before the test ends.
        project.Database.Close();

        Assert.Equal(new[] { "mark_data", "marks", "project", "samples", "testsystems" }, tables);
    }
}
