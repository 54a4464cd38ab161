/*
 * Tests for saving and loading a `TestProject` that holds marks of several formats grouped by test
 * system. The round-trip test covers a `Scratch4` mark and a `ScratchLegacy` mark carrying a
 * bitmap and a stylus. The failure test points the default log file at a temporary file, then
 * checks that each failed write or read both throws and logs the path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using CyvaRex;
using CyvaRex.Data.Format;
using CyvaRex.Data.Properties;
using Xunit;

public class TestProjectTests
{
    [Fact]
    public void SerializeAndDeserialize_RoundTripTheProject()
    {
        var mark = Gen5Sample.Read(out string markPath);
        string folder = Path.GetDirectoryName(markPath);
        var project = new TestProject { TestSystems = new List<string> { "coating A" } };
        // A 2 × 3 bitmap lets the test check that image data survives the round trip.
        var legacy = new ScratchLegacy { RawScannedRegion = new Bitmap(2, 3) };
        legacy.Parameters.Stylus = new Styli { Dimensions = new Dictionary<string, double> { { "radius", 0.4 } } };
        project.Samples["coating A"] = new Dictionary<string, DataFile> { { "mark 1", mark }, { "mark 2", legacy } };
        // `TryPath` sets `LastDiskPath` and `FileName`, which the argument-free `Serialize` then
        // writes to.
        project.TryPath(folder, "project.tp");
        project.Serialize();

        var back = TestProject.Deserialize(Path.Combine(folder, "project.tp"));

        Assert.Equal(new[] { "coating A" }, back.TestSystems);
        Assert.Equal(folder, back.LastDiskPath);
        Assert.Equal("project.tp", back.FileName);
        // Each mark comes back as its own concrete type under the same test system and name.
        var sample = Assert.IsType<Scratch4>(back.Samples["coating A"]["mark 1"]);
        Assert.Equal(mark.Data.Count, sample.Data.Count);
        Assert.Equal(mark.Parameters.StartDataPoint, sample.Parameters.StartDataPoint);
        var backLegacy = Assert.IsType<ScratchLegacy>(back.Samples["coating A"]["mark 2"]);
        Assert.Equal(3, backLegacy.RawScannedRegion.Height);
        Assert.Equal(0.4, backLegacy.Parameters.Stylus.Dimensions["radius"]);
    }

    [Fact]
    public void SerializeAndDeserialize_FailuresThrowAndAreLogged()
    {
        string folder = Gen5Sample.NewFolder();
        string log = Path.Combine(folder, "errors.log");
        // Logging is redirected to a file in the test folder so the logged lines can be read back.
        Settings.Default["DefaultLogFile"] = log;

        string missing = Path.Combine(folder, "missing", "project.tp");
        // A path inside a folder that does not exist makes the write fail. The logged line is
        // tab-separated: level, category, then message and path.
        Assert.ThrowsAny<IOException>(() => new TestProject().Serialize(missing));
        Assert.Contains("Error\tCommunication\tCould not write file to disk: " + missing, File.ReadAllText(log));

        string notProject = Gen5Sample.Write(folder);
        // A Gen5 text file is not a serialized project, so reading it throws.
        Assert.ThrowsAny<Exception>(() => TestProject.Deserialize(notProject));
        Assert.Contains("Could not read file from disk: " + notProject, File.ReadAllText(log));

        // A file that names a type from outside the project is refused before that type is made.
        string foreign = Path.Combine(folder, "foreign.tp");
        // The file holds a `Foreign` object, a type declared in this test class.
        using (var stream = File.Create(foreign))
            new BinaryFormatter().Serialize(stream, new Foreign());
        // `Made` is static and persists between runs, so it is reset before the read.
        Foreign.Made = false;
        Assert.Throws<SerializationException>(() => TestProject.Deserialize(foreign));
        // The deserialization callback never ran, so no `Foreign` object was built.
        Assert.False(Foreign.Made);
        Assert.Contains("Could not read file from disk: " + foreign, File.ReadAllText(log));
    }

    /// <summary>
    /// `OnDeserialized` sets `Made`, which shows whether the formatter got as far as building an
    /// instance.
    /// </summary>
    [Serializable]
    class Foreign
    {
        public static bool Made;

        [OnDeserialized]
        void OnMade(StreamingContext context) { Made = true; }
    }
}
