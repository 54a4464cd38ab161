using System;
using System.Collections.Generic;
using System.IO;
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
        project.Samples["coating A"] = new Dictionary<string, DataFile> { { "mark 1", mark } };
        project.TryPath(folder, "project.tp");
        project.Serialize();

        var back = TestProject.Deserialize(Path.Combine(folder, "project.tp"));

        Assert.Equal(new[] { "coating A" }, back.TestSystems);
        Assert.Equal(folder, back.LastDiskPath);
        Assert.Equal("project.tp", back.FileName);
        var sample = Assert.IsType<Scratch4>(back.Samples["coating A"]["mark 1"]);
        Assert.Equal(mark.Data.Count, sample.Data.Count);
        Assert.Equal(mark.Parameters.StartDataPoint, sample.Parameters.StartDataPoint);
    }

    [Fact]
    public void SerializeAndDeserialize_FailuresThrowAndAreLogged()
    {
        string folder = Gen5Sample.NewFolder();
        string log = Path.Combine(folder, "errors.log");
        Settings.Default["DefaultLogFile"] = log;

        string missing = Path.Combine(folder, "missing", "project.tp");
        Assert.ThrowsAny<IOException>(() => new TestProject().Serialize(missing));
        Assert.Contains("Error\tCommunication\tCould not write file to disk: " + missing, File.ReadAllText(log));

        string notProject = Gen5Sample.Write(folder);
        Assert.ThrowsAny<Exception>(() => TestProject.Deserialize(notProject));
        Assert.Contains("Could not read file from disk: " + notProject, File.ReadAllText(log));
    }
}
