using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CyvaRex.Data.Format;
using Xunit;

/// <summary>
/// Writes a Gen5 4.x text file: an 8 mm mark at 10 mm/s and 10 records/s (1 record per mm,
/// 8 records along the mark) of 20 rows, the X position reaching a quarter of the length at row 6,
/// so the scratch starts at row 4.
/// </summary>
static class Gen5Sample
{
    public const int Rows = 20;
    public const int Start = 4;

    public static double XLoad(int i) { return 0.5 + 0.1 * i; }
    public static double XPos(int i, int start = Start) { return Math.Max(0, i - start); }
    public static double ZPos(int i) { return i * i; }

    /// <summary>
    /// Writes the file with the given number of rows and the X position shifted so that the
    /// scratch starts at row start.
    /// </summary>
    public static string Write(string folder, int rowCount = Rows, int start = Start)
    {
        string path = Path.Combine(folder, "gen5.txt");
        var rows = Enumerable.Range(0, rowCount).Select(i => string.Join(",",
            new[] { i / 10.0, XLoad(i), 2.0, XPos(i, start), ZPos(i) }.Select(v => v.ToString(CultureInfo.InvariantCulture))));
        File.WriteAllLines(path, new[] {
            "Time of Test: 2026-03-04 10:20:30", "Version: 4.1", "Start Load: 1.5", "End Load: 10", "MHC: 3",
            "Scratch Start: 7", "Scratch Rate (mm/s): 10", "Scratch Length (mm): 8", "Lead In (ms): 250",
            "Data Capture Rate (samples/s): 10", "X Load Tare Value: 0.1", "Z Load Tare Value: 0.2",
            "Z Depth Tare Value: 0.3", "X Position Tare Value: 0.4",
            "Time (s) - X Load (N) - Z Load (N) - X Pos. (mm) - Z Pos. (um)" }.Concat(rows));
        return path;
    }

    /// <summary>
    /// Writes the file into a new folder and reads it with Scratch4.
    /// </summary>
    public static Scratch4 Read(out string path)
    {
        path = Write(NewFolder());
        var file = new Scratch4();
        file.ReadFile(path);
        Assert.True(file.DataLoaded, file.ReadError);
        return file;
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "cyvarex-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
