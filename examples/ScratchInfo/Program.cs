/*
 * Checks that a Gen5 4.x text scratch file can be read with Scratch4 and reads it. It then prints
 * its header values and the SCoF mean and standard deviation. Finally it writes a CSV dump and a
 * Scratch5 file side by side in an output folder. Each step runs only after the one before
 * succeeds, and any failure prints a message and returns exit code 1; a full run returns 0.
 */
using System;
using System.IO;
using CyvaRex.Data.Format;

namespace ScratchInfo
{
    /// <summary>
    /// Reads a Gen5 4.x text scratch file, prints its summary and SCoF statistics, and writes it
    /// as CSV and as a Scratch5 file.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The input path is required and the output folder is optional, so only an empty
            // argument list is rejected.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: ScratchInfo <gen5-text-file> [output-folder]");
                return 1;
            }

            var file = new Scratch4();
            if (!file.CheckFormat(args[0]))
            {
                Console.WriteLine(args[0] + ": not a Gen5 4.x scratch file");
                return 1;
            }

            file.ReadFile(args[0]);
            if (!file.DataLoaded)
            {
                Console.WriteLine(file.ReadError);
                return 1;
            }

            // The mean is computed once and handed to CalculateScofStdDev, so the deviation is
            // taken about this same printed value.
            double scofMean = file.CalculateScofMean();
            Console.WriteLine("Date: " + file.Parameters.Date.ToString("yyyy-MM-dd HH:mm:ss"));
            Console.WriteLine("Version: " + file.Version);
            Console.WriteLine("Records: " + file.Data.Count);
            Console.WriteLine("Scratch start: record " + file.Parameters.StartDataPoint);
            Console.WriteLine("Scratch found: " + file.ScratchFound);
            Console.WriteLine("SCoF mean: " + scofMean.ToString("0.0000"));
            Console.WriteLine("SCoF standard deviation: " + file.CalculateScofStdDev(scofMean).ToString("0.0000"));

            // Both outputs take the input's name without extension, so data/run1.txt gives
            // run1.csv and run1.scratch5 in the chosen folder.
            string folder = args.Length > 1 ? args[1] : Directory.GetCurrentDirectory();
            string name = Path.Combine(folder, Path.GetFileNameWithoutExtension(args[0]));
            file.DumpCsv(name + ".csv");
            // The Scratch5 writer is given the Parameters, Data and Tare that Scratch4 read, so
            // both outputs describe the same records.
            new Scratch5 { Parameters = file.Parameters, Data = file.Data, Tare = file.Tare }.Serialize(name + ".scratch5");
            Console.WriteLine("Wrote " + name + ".csv and " + name + ".scratch5");

            var copy = new Scratch5();
            // Reading the new file back through Scratch5.CheckFormat must succeed before the run
            // reports success.
            if (!copy.CheckFormat(name + ".scratch5"))
            {
                Console.WriteLine(name + ".scratch5: could not be read back");
                return 1;
            }
            Console.WriteLine("Scratch5 records read back: " + copy.Data.Count);
            return 0;
        }
    }
}
