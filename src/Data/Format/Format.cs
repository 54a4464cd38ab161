using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using CyvaRex.Data;
using CyvaRex.Data.Sensors;
using CyvaRex.Data.Properties;

namespace CyvaRex.Data.Format
{
    /// <summary>
    /// Format stub: CheckFormat is always false, Data starts empty and DataLoaded stays false.
    /// </summary>
    public class Kato : DataFile
    {
        private bool _DataLoaded = false;
        private List<SensorSet> _Data = new List<SensorSet>();
        private string _Format = "Kato";
        private float _Version = 3.1f;
        private SensorSet _Tare = new SensorSet();

        public Kato() { }
        public override bool CheckFormat(string Filename)
        {
            return false;
        }

        public override List<SensorSet> Data { get { return _Data; } }
        /// <summary>
        /// Hides the base DataLoaded instead of overriding it, so through a DataFile reference the
        /// base getter, which returns false, is used.
        /// </summary>
        public bool DataLoaded { get { return _DataLoaded; } }
        public override string Format { get { return _Format; } }
        public override float Version { get { return _Version; } }
        public override SensorSet Tare { get { return _Tare; } }
    }

    /// <summary>
    /// Class that holds the contents of a data file (scratch test).  
    /// Used by charting, graphing and report printing functions.
    /// </summary>
    [Serializable]
    public class DataFile
    {
        //Common DPI values (11800 dots per meter)
        public const double DpiMm300 = 11.8110236;      //300 dpi in mm
        /// <summary>
        /// 600 / 25.4 gives 23.622 dots per mm, twice the 300 dpi value.
        /// </summary>
        public const double DpiMm600 = 23.6220472;      //600 dpi in mm
        public const float MmInch = 25.4F;

        //Local path to load this dataset to.
        public string DiskPath;
        public Bitmap RawScannedRegion;
        public Bitmap AnalyzedRegion;

        /// <summary>
        /// True if the scratch was found in the data.  Used only for the organizing results table, 
        /// should not be used to find the scratch region.
        /// </summary>
        public double? NormalLoadAtVisibility;

        public TestParameters Parameters;

        public DataFile() { }

        /// <summary>
        /// Decompresses a stream
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] input)
        {
            // Expects the layout Compress writes: a 4-byte uncompressed length, then the gzip
            // stream.
            using (MemoryStream msInput = new MemoryStream(input))
            {
                //Read the length - first 4 bytes
                byte[] lengthPrefix = new byte[4];
                msInput.Read(lengthPrefix, 0, 4);
                // BitConverter uses this machine's byte order, so the reader must have the same
                // endianness as the writer.
                int length = BitConverter.ToInt32(lengthPrefix, 0);

                using (GZipStream decompressGZipStream = new GZipStream(msInput, CompressionMode.Decompress))
                {
                    //Read the decompressed string data.
                    byte[] buffer = new byte[length];
                    // One Read may return fewer bytes than asked, so reading goes on until the
                    // buffer is full or the stream ends.
                    int read = 0, count;
                    while (read < length && (count = decompressGZipStream.Read(buffer, read, length - read)) > 0)
                        read += count;
                    return buffer;
                }
            }
        }

        /// <summary>
        /// Compresses a stream
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] input)
        {
            using (MemoryStream msOutput = new MemoryStream())
            {
                // The prefix holds the uncompressed byte count, so a 10-byte input writes 10 there
                // before the gzip data.
                byte[] length = BitConverter.GetBytes(input.Length);
                msOutput.Write(length, 0, 4);
                // The gzip stream must be disposed before ToArray so its final block and trailer
                // reach msOutput. ToArray still works after that dispose closes the MemoryStream.
                using (GZipStream compressGZipStream = new GZipStream(msOutput, CompressionMode.Compress))
                {
                    compressGZipStream.Write(input, 0, input.Length);
                    compressGZipStream.Flush();
                }

                return msOutput.ToArray();
            }
        }

        /// <summary>
        /// Compresses a file
        /// </summary>
        /// <param name="fileName">Filename to load.</param>
        /// <param name="value">String to be compressed and stored as fileName</param>
        public static void CompressStringToFile(string fileName, string value)
        {
            // Encodes as UTF-16 little-endian with no byte-order mark, two bytes per char, so
            // "abc" stores a length of 6. DecompressStringFromFile must use the same encoding.
            byte[] outArray = Compress(new UnicodeEncoding().GetBytes(value));
            File.WriteAllBytes(fileName, outArray);
        }

        /// <summary>
        /// Decompresses a file
        /// </summary>
        /// <param name="fileName">Filename to load</param>
        /// <returns>String of the compressed file on disk.</returns>
        public static string DecompressStringFromFile(string fileName)
        {
            byte[] inValue = File.ReadAllBytes(fileName);
            return new UnicodeEncoding().GetString(DataFile.Decompress(inValue));
        }

        /// <summary>
        /// Calculates the starting depth of the scratch based on the scratchFound
        /// voltage.  Scratch data will need to be loaded and Scaled.
        /// </summary>
        public virtual double CalculateScratchStart()
        {
            return 0;
        }

        /// <summary>
        /// Calculates the mean for SCoF.
        /// </summary>
        public virtual double CalculateScofMean()
        {
            return 0;
        }

        /// <summary>
        /// Calculates the Standard Deviation for SCoF.
        /// </summary>
        public virtual double CalculateScofStdDev(double scofMean)
        {
            return 0;
        }

        /// <summary>
        /// Loads the serialized data
        /// </summary>
        public virtual void Load() { }

        /// <summary>
        /// Unloads the serialized data
        /// </summary>
        public virtual void UnLoad() { }


        /// <summary>
        /// Smooths in place and returns the same Data list. Smoothing[0] is the half-window in mm,
        /// and Parameters must be set. A subclass must override Data with a stored list, because
        /// the base getter returns a new empty list on every call.
        /// </summary>
        public virtual List<SensorSet> Smooth(DataSmoothing SmoothingOperation, params double[] Smoothing)
        {
            // Lets a subclass put the unsmoothed values back first so that repeated calls do not
            // compound. The base version does nothing.
            this.RestoreData();
            switch (SmoothingOperation)
            {
                // Width is 2 × half-window × points per mm + 1, so 0.5 mm at 10 points per mm
                // gives 11 points, 5 on each side. Data must hold at least StartDataPoint + Width
                // records.
                case DataSmoothing.WindowAverage:
                    //We have a window and we can see n records on either side
                    //of a given record.
                    int Width = (int)(Smoothing[0] * 2.0 * Parameters.PointsPerMm) + 1;

                    //Sum up the first width entries:
                    SensorSet total = new SensorSet() { 
                        Raw = new RawSensors() { 
                            Analog = new AnalogSensorSet(), 
                            Virtual = new VirtualSensorSet() }, 
                        Scaled = new AnalogSensorSet() 
                    };

                    // Seeds the running sum with the first full window starting at StartDataPoint.
                    for (int x = Parameters.StartDataPoint; x < Parameters.StartDataPoint + Width; x++)
                    {
                        total.Scaled.TangentionalLoad += this.Data[x].Scaled.TangentionalLoad;
                        total.Scaled.NormalLoad += this.Data[x].Scaled.NormalLoad;
                        total.Scaled.Depth += this.Data[x].Scaled.Depth;
                        total.Scaled.LateralPosition += this.Data[x].Scaled.LateralPosition;
                        total.Raw.Virtual.SCoF += this.Data[x].Raw.Virtual.SCoF;
                        total.Raw.Virtual.Contrast += this.Data[x].Raw.Virtual.Contrast;
                    }

                    // Data is smoothed in place, so the running sum reads the records as they were
                    // before.
                    List<SensorSet> unsmoothed = JsonConvert.DeserializeObject<List<SensorSet>>(JsonConvert.SerializeObject(this.Data));

                    // Only points with a full half-window on both sides change; the first and last
                    // Width / 2 points of the range keep their values. Only the scaled loads,
                    // depth and lateral position, plus SCoF and Contrast, are smoothed; Tared is
                    // left as is.
                    for (int x = (Parameters.StartDataPoint + (Width / 2)); (x < Parameters.StartDataPoint + Parameters.DataPoints - (Width / 2)); x++)
                    {
                        // From the second point on, the window moves by one: record x + Width / 2
                        // enters and record x - Width / 2 - 1 leaves.
                        if (x > Parameters.StartDataPoint + (Width / 2))
                        {
                            total.Scaled.TangentionalLoad += unsmoothed[x + (Width / 2)].Scaled.TangentionalLoad - unsmoothed[x - (Width / 2) - 1].Scaled.TangentionalLoad;
                            total.Scaled.NormalLoad += unsmoothed[x + (Width / 2)].Scaled.NormalLoad - unsmoothed[x - (Width / 2) - 1].Scaled.NormalLoad;
                            total.Scaled.Depth += unsmoothed[x + (Width / 2)].Scaled.Depth - unsmoothed[x - (Width / 2) - 1].Scaled.Depth;
                            total.Scaled.LateralPosition += unsmoothed[x + (Width / 2)].Scaled.LateralPosition - unsmoothed[x - (Width / 2) - 1].Scaled.LateralPosition;
                            total.Raw.Virtual.SCoF += unsmoothed[x + (Width / 2)].Raw.Virtual.SCoF - unsmoothed[x - (Width / 2) - 1].Raw.Virtual.SCoF;
                            total.Raw.Virtual.Contrast += unsmoothed[x + (Width / 2)].Raw.Virtual.Contrast - unsmoothed[x - (Width / 2) - 1].Raw.Virtual.Contrast;
                        }

                        this.Data[x].Scaled.TangentionalLoad = total.Scaled.TangentionalLoad / Width;
                        this.Data[x].Scaled.NormalLoad = total.Scaled.NormalLoad / Width;
                        this.Data[x].Scaled.Depth = total.Scaled.Depth / Width;
                        this.Data[x].Scaled.LateralPosition = total.Scaled.LateralPosition / Width;
                        this.Data[x].Raw.Virtual.SCoF = total.Raw.Virtual.SCoF / Width;
                        this.Data[x].Raw.Virtual.Contrast = total.Raw.Virtual.Contrast / Width;
                    }

                    break;
                // Leaves Data unchanged.
                case DataSmoothing.Exponential:
                    //Scraped due to rounding errors.
                    break;
            }
            return this.Data;
        }

        public virtual void RestoreData() { }

        public virtual bool CheckFormat(string Filename)
        {
            return false;
        }

        public virtual void ReadFile(string Filename)
        {

        }

        public virtual void Serialize(string FileName)
        {

        }

        /// <summary>
        /// Writes out CSV data
        /// </summary>
        /// <param name="FileName"></param>
        public void DumpCsv(string FileName)
        {
            // With no records, no file is created or overwritten.
            if (Data.Count == 0) return;    //Nothing to do.

            List<string> headerWrite = new List<string>();
            string value;
            // Sections come in the order Raw, Virtual, Digital, Tared, Scaled. Whether each
            // section appears is decided by the first record only.
            using (StreamWriter sw = new StreamWriter(FileName))
            {
                //Write the column header of the type.
                headerWrite.Add(Data[0].Raw.Analog == null ? null : "Raw_" + string.Join(",Raw_", System.Enum.GetNames(typeof(AnalogSensors))));
                headerWrite.Add(Data[0].Raw.Virtual == null ? null : "Virtual_" + string.Join(",Virtual_", Enum.GetNames(typeof(VirtualSensors))));
                headerWrite.Add(Data[0].Raw.Digital == null ? null : "Digital_" + string.Join(",Digital_", Enum.GetNames(typeof(DigitalSensors))));
                headerWrite.Add(Data[0].Tared == null ? null : "Tared_" + string.Join(",Tared_", System.Enum.GetNames(typeof(AnalogSensors))));
                headerWrite.Add(Data[0].Scaled == null ? null : "Scaled_" + string.Join(",Scaled_", System.Enum.GetNames(typeof(AnalogSensors))));

                //Remove any nulls
                headerWrite.RemoveAll(delegate (String item)
                {
                    return item == null;
                });

                //Write it out.
                sw.WriteLine(string.Join(",", headerWrite));

                // Every record must have the same non-null sections as Data[0]. Each GetValues
                // must return one value per enum name, in enum order, so the columns line up with
                // the header.
                foreach (SensorSet item in Data)
                {
                    value = Data[0].Raw.Analog == null ? null : string.Join(",", item.Raw.Analog.GetValues());
                    headerWrite.Clear();

                    //Get the values of each set in order.
                    headerWrite.Add(Data[0].Raw.Analog == null ? null : string.Join(",", item.Raw.Analog.GetValues()));
                    headerWrite.Add(Data[0].Raw.Virtual == null ? null : string.Join(",", item.Raw.Virtual.GetValues()));
                    headerWrite.Add(Data[0].Raw.Digital == null ? null : string.Join(",", item.Raw.Digital.GetValues()));
                    headerWrite.Add(Data[0].Tared == null ? null : string.Join(",", item.Tared.GetValues()));
                    headerWrite.Add(Data[0].Scaled == null ? null : string.Join(",", item.Scaled.GetValues()));

                    //Remove any nulls
                    headerWrite.RemoveAll(delegate (String item2)
                    {
                        return item2 == null;
                    });

                    //Write it out
                    sw.WriteLine(string.Join(",", headerWrite));
                }
            }
        }

        public virtual void Deserialize(string Filename) { }

        public virtual List<string> Verify()
        {
            return new List<string>();
        }

        /// <summary>
        /// Base placeholders: the setters discard the value, and Data returns a fresh empty list on
        /// every read.
        /// </summary>
        public virtual List<SensorSet> Data { get { return new List<SensorSet>(); } set { } }
        public virtual bool ScratchFound { get { return false; } set { } }
        public virtual string Format { get { return "Scratch5"; } set { } }
        public virtual float Version { get { return 0; } set { } }
        public virtual SensorSet Tare { get { return new SensorSet(); } set { } }
        public virtual bool DataLoaded { get { return false; } set { } }
        public virtual string ReadError { get { return null; } set { } }

        /// <summary>
        /// Calls two-parameter methods named TryParse on T that take a string first, such as
        /// int.TryParse(string, out int), in GetMethods order; the first one that succeeds wins.
        /// Returns defvalue when T has none or every attempt fails.
        /// </summary>
        public T TryParse<T>(string input, int ignore, T defvalue)
        {
            MethodInfo[] methods = typeof(T).GetMethods();

            T returnVal = defvalue;

            if (methods.Length == 0)
                return returnVal;

            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 2 && m.Name == "TryParse" && m.GetParameters()[0].ParameterType == typeof(string))
                {
                    // Drops the first ignore characters, then trims whitespace and commas: "Speed:
                    // 12.5," with ignore 6 yields "12.5". An ignore larger than the input length
                    // throws ArgumentOutOfRangeException.
                    object[] parms = new object[] { input.Substring(ignore, input.Length - ignore).Trim().Trim(new char[] { ',' }), returnVal };
                    // Invoke writes the out result back into parms[1].
                    if ((bool)m.Invoke(null, parms))
                        return (T)parms[1];

                }
            }

            return returnVal;
        }
    }


    /// <summary>
    /// Data format for a Mill with 3 degrees of motion (XYZ) see Data.DataFile for definition of contents.
    /// </summary>
    [Serializable]
    public class Scratch3 : DataFile
    {
        private bool _DataLoaded = false;
        private List<SensorSet> _Data = new List<SensorSet>();
        private string _Format = "Scratch3";
        private float _Version = 3.0f;
        private SensorSet _Tare = new SensorSet();

        public Scratch3()
        {
        }

        public override bool CheckFormat(string Filename)
        {
            return false;
        }

        public override void ReadFile(string Filename)
        {

        }

        public override void Serialize(string FileName)
        {
            // Any extension is replaced, so "run1.dat" is written as "run1.sdf". FileMode.Create
            // overwrites an existing file.
            FileName = Path.ChangeExtension(FileName, "sdf");

            BinaryFormatter binFmt = new BinaryFormatter();
            using (Stream fstream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                binFmt.Serialize(fstream, this);
            }

        }

        public bool DataLoaded { get { return _DataLoaded; } }
        public override List<SensorSet> Data { get { return _Data; } }
        public override string Format { get { return _Format; } }
        public override float Version { get { return _Version; } }
        public override SensorSet Tare { get { return _Tare; } }
    }
}
