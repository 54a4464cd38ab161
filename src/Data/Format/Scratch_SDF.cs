/*
 * Reads Gen5 scratch test data into lists of SensorSet records and works out SCoF statistics over
 * the test window. Scratch4 parses a text file in three stages. A header of labelled lines, read
 * strictly in order, fills Parameters and the tare values. Tab- or comma-separated rows then
 * become records, and CalculateScratchStart picks the window from which each record's lateral
 * position is derived. CalculateScofMean and CalculateScofStdDev average over the later part of
 * that window, and Scratch4 saves itself with BinaryFormatter as an .sdf4 file. Scratch5 instead
 * restores a whole object from a compressed JSON file through Load and writes itself back the same
 * way.
 */
using CyvaRex.Data.Sensors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace CyvaRex.Data.Format
{
    /// <summary>
    /// Gen5 VERSION 4.X firmware Scratch Data file (binary serialized)
    /// </summary>
    [Serializable]
    public class Scratch4 : DataFile
    {
        /// <summary>
        /// Cached result of CalculateScofMean; a value above 0 is returned as it is, without
        /// recomputing.
        /// </summary>
        double scofMean;
        /// <summary>
        /// Cached result of CalculateScofStdDev, reused the same way once it is above 0.
        /// </summary>
        double scofStdDev;
        List<SensorSet> _PrimaryData;
        string _ReadError;
        bool _DataLoaded;
        List<SensorSet> _Data;
        bool _ScratchFound;
        string _Format;
        float _Version;
        SensorSet _Tare;
        
        /// <summary>
        /// Tare gets its Raw, Scaled and Tared parts up front because ReadFile writes straight into
        /// _Tare.Scaled.
        /// </summary>
        public Scratch4()
        {
            _Data = new List<SensorSet>();
            _Format = "Scratch4";
            _Version = 4.1F;
            _Tare = new SensorSet()
            {
                Raw = new RawSensors(),
                Scaled = new AnalogSensorSet(),
                Tared = new AnalogSensorSet()
            };
        }

        /// <summary>
        /// Accepts a file only if its first bytes, read as ASCII, spell the label that ReadFile
        /// searches for first; a missing, shorter or unreadable file gives false.
        /// FileShare.ReadWrite lets the check run while another process has the file open for
        /// writing.
        /// </summary>
        public override bool CheckFormat(string Filename)
        {
            try
            {
                const string StringToCheck = "Time of Test:";

                if (!File.Exists(Filename))
                    return false;

                using (var reader = new BinaryReader(File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string prefix = Encoding.ASCII.GetString(reader.ReadBytes(StringToCheck.Length));
                    if (prefix == StringToCheck)
                        return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Forces the .sdf4 extension, e.g. run1.txt becomes run1.sdf4, and FileMode.Create
        /// overwrites an existing file; the whole object graph, records and tare included, goes
        /// through BinaryFormatter, so every type it reaches must be [Serializable].
        /// </summary>
        public override void Serialize(string FileName)
        {
            FileName = Path.ChangeExtension(FileName, "sdf4");
            var formatter = new BinaryFormatter();
            using (Stream stream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                formatter.Serialize(stream, this);
            }
        }

        /// <summary>
        /// Failures are reported through DataLoaded and ReadError rather than by exceptions: a
        /// missing or unopenable file returns early, and any exception while parsing is caught and
        /// its text stored in ReadError. If the first header label is never found, nothing is
        /// parsed and DataLoaded is not set true. Records are appended to _Data, so a second call
        /// on the same object adds to the records already there.
        /// </summary>
        public override void ReadFile(string Filename)
        {
            if (!File.Exists(Filename))
            {
                _DataLoaded = false;
                _ReadError = "File could not be found.";
                return;
            }

            string tmpLine;
            string tmpOtherLines;

            FileStream fs = null;
            try
            {
                fs = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch
            {
                _DataLoaded = false;
                _ReadError = "File could not be opened.";
                return;
            }

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(fs);
            }
            catch
            {
                _DataLoaded = false;
                _ReadError = "File could not be opened.";
                return;
            }



            try
            {
                // FindLineStartingWith only moves the reader forward, so each label below must
                // come after the one before it; a missing label uses up the rest of the file,
                // after which every later lookup fails, takes its -1 value and leaves no data
                // rows.
                if (FindLineStartingWith(ref sr, "Time of Test:", out tmpLine, out tmpOtherLines))
                {
                    try
                    {
                        // A date that fails to parse sets ReadError but does not stop loading, so
                        // DataLoaded can still become true.
                        Parameters.Date = DateTime.Parse(tmpLine.Substring("Time of Test:".Length));
                    }
                    catch
                    {
                        _ReadError = "Time could not be read.";
                    }

                    // The line right after the time decides the layout. At least 10 characters
                    // whose first 8, trimmed of spaces and commas, read "Version:" mean the longer
                    // header with loads, MHC and scratch start; anything else is treated as
                    // version 3 without them.
                    tmpLine = sr.ReadLine();

                    if (tmpLine.Length > 9 && "Version:" == tmpLine.Substring(0, 8).Trim().Trim(','))
                    {
                        _Version = TryParse(tmpLine, 8, -1f);
                        Parameters.StartLoadN = FindLineStartingWith(ref sr, "Start Load:", out tmpLine, out tmpOtherLines)
                            ? TryParse(tmpLine, "Start Load:".Length, -1d) : -1;
                        Parameters.EndLoadN = FindLineStartingWith(ref sr, "End Load:", out tmpLine, out tmpOtherLines)
                            ? TryParse(tmpLine, "End Load:".Length, -1d) : -1;
                        Parameters.Mhc = FindLineStartingWith(ref sr, "MHC:", out tmpLine, out tmpOtherLines)
                            ? TryParse(tmpLine, "MHC:".Length, -1) : -1;
                        // The scratch start read here is overwritten later by
                        // CalculateScratchStart.
                        Parameters.StartDataPoint = FindLineStartingWith(ref sr, "Scratch Start:", out tmpLine, out tmpOtherLines)
                            ? TryParse(tmpLine, "Scratch Start:".Length, -1) : -1;
                    }
                    else
                    {
                        _Version = 3;
                        Parameters.StartLoadN = -1;
                        Parameters.EndLoadN = -1;
                        Parameters.Mhc = -1;
                    }

                    Parameters.VelocityMmPerS = FindLineStartingWith(ref sr, "Scratch Rate (mm/s):", out tmpLine, out tmpOtherLines)
                        ? TryParse(tmpLine, "Scratch Rate (mm/s):".Length, -1d) : -1;
                    // For files below version 4, the lines skipped while searching for the scratch
                    // rate become the comments, joined with no separators; newer versions keep
                    // whatever Comments already held.
                    Parameters.Comments = (Version < 4) ? tmpOtherLines : Parameters.Comments;

                    // Only the length comes from the file; width and source image resolution are
                    // fixed values.
                    Parameters.Mark = new MarkGeometry
                    {
                        LengthMm = FindLineStartingWith(ref sr, "Scratch Length (mm):", out tmpLine, out tmpOtherLines)
                        ? TryParse(tmpLine, "Scratch Length (mm):".Length, -1d) : -1,
                        NominalWidth = 1,
                        SourceImageDpmm = DataFile.DpiMm300
                    };

                    var tmpLeadInMs = FindLineStartingWith(ref sr, "Lead In (ms):", out tmpLine, out tmpOtherLines)
                        ? TryParse(tmpLine, "Lead In (ms):".Length, -1d) : -1;
                    // Lead-in is kept only for files above version 5; otherwise -1 makes
                    // CalculateScratchStart skip the pad, which needs LeadInMm above 0.
                    Parameters.LeadInMm = Version > 5 ? tmpLeadInMs : -1;
                    Parameters.CaptureRateHz = FindLineStartingWith(ref sr, "Data Capture Rate (samples/s):", out tmpLine, out tmpOtherLines)
                        ? (int)TryParse(tmpLine, "Data Capture Rate (samples/s):".Length, -1d) : -1;

                    // Tare values go into the scaled loads and positions; a missing label leaves
                    // -1.
                    _Tare.Scaled.TangentionalLoad = FindLineStartingWith(ref sr, "X Load Tare Value:", out tmpLine, out tmpOtherLines)
                                ? TryParse(tmpLine, "X Load Tare Value:".Length, -1d) : -1;
                    _Tare.Scaled.NormalLoad = FindLineStartingWith(ref sr, "Z Load Tare Value:", out tmpLine, out tmpOtherLines)
                                ? TryParse(tmpLine, "Z Load Tare Value:".Length, -1d) : -1;
                    _Tare.Scaled.Depth = FindLineStartingWith(ref sr, "Z Depth Tare Value:", out tmpLine, out tmpOtherLines)
                                ? TryParse(tmpLine, "Z Depth Tare Value:".Length, -1d) : -1;
                    _Tare.Scaled.LateralPosition = FindLineStartingWith(ref sr, "X Position Tare Value:", out tmpLine, out tmpOtherLines)
                                ? TryParse(tmpLine, "X Position Tare Value:".Length, -1d) : -1;

                    // Skips ahead to the column header so the loop below starts on the first data
                    // row; whether the header was found is not checked.
                    FindLineStartingWith(ref sr, "Time (s) - X Load (N) - Z Load (N) - X Pos. (mm) - Z Pos. (um)", out tmpLine, out tmpOtherLines);
                    // Time step per record in TimeSpan ticks, 10,000,000 per second, derived from
                    // the capture rate read above.
                    long ticksPerRecord = (long)(1 / Parameters.CaptureRateHz * TimeSpan.TicksPerSecond);
                    long testTime = 0;
                    int tmpRecord = 0;
                    while (sr.Peek() >= 0)
                    {
                        var tmpDataLine = sr.ReadLine();
                        // Tabs and commas both separate fields: time, tangential load, normal
                        // load, lateral position, depth, then an optional contrast.
                        var tmpData = tmpDataLine.Split(new[] { '\t', ',' });

                        // Short rows are skipped, but the record number and test time still
                        // advance below, so they count every line after the header; e.g. a blank
                        // line after the tenth row gives the next kept row Record 11.
                        if (tmpData.Length >= 5) //time x z xa z (contrast)
                        {
                            // The file values go into Scaled, and SCoF is column 1 divided by
                            // column 2; Raw analog, Raw digital and Tared start empty.
                            _Data.Add(new SensorSet()
                            {
                                Scaled = new AnalogSensorSet()
                                {
                                    TangentionalLoad = TryParse(tmpData[1], 0, 0d),
                                    NormalLoad = TryParse(tmpData[2], 0, 0d),
                                    LateralPosition = TryParse(tmpData[3], 0, 0d),
                                    Depth = TryParse(tmpData[4], 0, 0d),

                                },
                                Raw = new RawSensors()
                                {
                                    Virtual = new VirtualSensorSet()
                                    {
                                        RecordedTime = TryParse<Int64>(tmpData[0], 0, -1),
                                        Record = tmpRecord,
                                        TestTime = testTime,
                                        Contrast = tmpData.Length > 5 ? TryParse(tmpData[5], 0, -1d) : 0,
                                        SCoF = TryParse(tmpData[1], 0, 0d) / TryParse(tmpData[2], 0, 0d),
                                        LateralPositionMm = 0 //calculated after start point is found
                                    },
                                    Analog = new AnalogSensorSet(),
                                    Digital = new DigitalSensorSet()
                                },
                                Tared = new AnalogSensorSet()
                            });
                        }

                        testTime += ticksPerRecord;
                        tmpRecord++;
                    }

                    // Runs only after all rows are read, because it scans the whole list and sets
                    // StartDataPoint, which the position loop below needs.
                    CalculateScratchStart();

                    // Position is (list index - StartDataPoint) / CaptureRateHz * VelocityMmPerS,
                    // counted by list index rather than by Record, so it is measured from the
                    // chosen start point.
                    for (var i = 0; i < Data.Count; i++)
                    {
                        Data[i].Raw.Virtual.LateralPositionMm =
                            ((i - Parameters.StartDataPoint) / Parameters.CaptureRateHz) * Parameters.VelocityMmPerS;
                    }

                    _DataLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // ReadError holds the full exception text, stack trace included, after a newline.
                _DataLoaded = false;
                _ReadError = "Error accessing the file: \n" + ex.ToString();
            }
            finally
            {
                // Runs on every path after a successful open, parse failures included.
                if (sr != null)
                    sr.Close();

                if (fs != null)
                    fs.Close();
            }
            return;
        }

        /// <summary>
        /// Averages SCoF over the window that starts at StartDataPoint, skipping its first
        /// DataPoints/5 + DataPoints/10 records (integer division). Example: DataPoints 400 skips
        /// 80 + 40 = 120 records and averages records StartDataPoint+120 to StartDataPoint+399, 280
        /// values. A result above 0 is cached and returned on later calls even if the data or
        /// parameters change.
        /// </summary>
        public override double CalculateScofMean()
        {
            if (scofMean > 0)
            {
                return scofMean;
            }

            double scofSum = 0;
            int count = 0;
            int j = Parameters.DataPoints / 5 + Parameters.DataPoints / 10;
            for (int i = Parameters.StartDataPoint + j; i < Parameters.StartDataPoint + Parameters.DataPoints; i++)
            {
                count++;
                scofSum += Data[i].Raw.Virtual.SCoF;
            }

            scofMean = scofSum / count;
            return scofMean;
        }

        /// <summary>
        /// Sample standard deviation (the sum is divided by count - 1) of SCoF over the same part
        /// of the window as CalculateScofMean, about the mean passed in. The parameter hides the
        /// field of the same name, and once a value above 0 is cached the argument is not used.
        /// </summary>
        public override double CalculateScofStdDev(double scofMean)
        {
            if (scofStdDev > 0)
            {
                return scofStdDev;
            }

            var j = Parameters.DataPoints / 5 + Parameters.DataPoints / 10;
            double sumOfSquares = 0;
            int i = 0;
            int count = 0;
            for (i = Parameters.StartDataPoint + j; i < Parameters.StartDataPoint + Parameters.DataPoints; i++)
            {
                sumOfSquares += ((Data[i].Raw.Virtual.SCoF - scofMean) * (Data[i].Raw.Virtual.SCoF - scofMean));
                count++;
            }
            scofStdDev = Math.Sqrt(sumOfSquares / (count - 1));
            return scofStdDev;
        }

        /// <summary>
        /// The same window search as ScratchLegacy.CalculateScratchStart, run here over the rows
        /// just read. Example of the not-found branch: 300 records with DataPoints 400 can never
        /// fit, so ScratchFound becomes false, StartDataPoint becomes 0 and records 0 to 299 are
        /// flagged as testing.
        /// </summary>
        public override double CalculateScratchStart()
        {
            int s;

            // LengthMm comes from the scratch length header; when that is -1, truncation gives a
            // quarter of 0, so record 0 matches.
            double quarter = (int)(Parameters.Mark.LengthMm / 4.0);

            for (s = 0; s < Data.Count; s++)
            {
                if (Math.Abs(Data[s].Scaled.LateralPosition) >= quarter)
                {
                    break;
                }
            }

            if ((s + Parameters.DataPoints) > Data.Count)
            {
                _ScratchFound = false;
                Parameters.StartDataPoint = 0;
            }
            else
            {
                _ScratchFound = true;
                // Backs up a quarter window from the hit, e.g. with DataPoints 400 the start lands
                // 100 records before it.
                Parameters.StartDataPoint = s - Parameters.DataPoints / 4;
                int pad = 0;
                if (Parameters.LeadInMm > 0)
                {
                    pad = (int)((Parameters.LeadInMm / 1000.0) * Parameters.CaptureRateHz);
                    Parameters.StartDataPoint = Parameters.StartDataPoint + pad;
                }
                // The window stays inside the data: a scratch found within the first quarter of
                // the mark starts at record 0, and the lead-in pad moves it no further than the
                // last full window.
                Parameters.StartDataPoint = Math.Max(0, Math.Min(Parameters.StartDataPoint, Data.Count - Parameters.DataPoints));
            }

            for (int i = 0; i < Parameters.StartDataPoint; i++)
            {
                Data[i].Raw.Virtual.IsTesting = false;
            }
            for (int i = Parameters.StartDataPoint; i < Parameters.StartDataPoint + Parameters.DataPoints && i < Data.Count; i++)
            {
                Data[i].Raw.Virtual.IsTesting = true;
            }
            for (int i = Parameters.StartDataPoint + Parameters.DataPoints; i < Data.Count; i++)
            {
                Data[i].Raw.Virtual.IsTesting = false;
            }

            return Parameters.StartDataPoint;
        }

        /// <summary>
        /// Replaces _Data with the list the base class returns, so Data gives the smoothed list
        /// afterwards.
        /// </summary>
        public override List<SensorSet> Smooth(DataSmoothing SmoothingOperation, params double[] Smoothing)
        {
            _PrimaryData = new List<SensorSet>(_Data.Count);
            _Data = base.Smooth(SmoothingOperation, Smoothing);
            return _Data;
        }

        public override void RestoreData()
        {
            base.RestoreData();
        }

        public override List<string> Verify()
        {
            return base.Verify();
        }

        /// <summary>
        /// Reads lines forward until one whose first StartsWith.Length characters, trimmed, equal
        /// StartsWith; that line goes into Line and every line passed over is appended to
        /// OtherLines with no separator. At the end of the stream it returns false, with the reader
        /// used up. Example: lines "a", "b", "MHC: 3" searched for "MHC:" return true with Line
        /// "MHC: 3" and OtherLines "ab".
        /// </summary>
        public bool FindLineStartingWith(ref StreamReader sr, string StartsWith, out string Line, out string OtherLines)
        {
            bool keepLooking = true;
            Line = "";
            OtherLines = "";

            do
            {
                // Peek below 0 means end of stream; it is checked before each ReadLine, so Line
                // never becomes null.
                if (sr.Peek() < 0)
                {
                    return false;
                }
                Line = sr.ReadLine();

                if (Line.Length >= StartsWith.Length && StartsWith == Line.Substring(0, StartsWith.Length).Trim())
                    keepLooking = false;
                else
                    OtherLines += Line;

            } while (keepLooking);

            return true;
        }

        /// <summary>
        /// These overrides have only getters, so the loaded state changes only inside this class.
        /// </summary>
        public override string ReadError { get { return _ReadError; } }

        public override bool DataLoaded { get { return _DataLoaded; } }
        public override List<SensorSet> Data { get { return _Data; } }
        public override bool ScratchFound { get { return _ScratchFound; } }
        public override string Format { get { return _Format; } }
        public override float Version { get { return _Version; } }
        public override SensorSet Tare { get { return _Tare; } }

    }

    /// <summary>
    /// Gen5 firmware json scratch data file format
    /// </summary>
    [Serializable]
    public class Scratch5 : DataFile
    {

        bool _DataLoaded = false;
        string _ReadError;

        /// <summary>
        /// While true, ScratchFound returns _ScratchFound without scanning Data again.
        /// </summary>
        public bool ScratchFoundCache = false;

        #region private fields

        public bool _ScratchFound = false;

        #endregion

        #region constructors

        public Scratch5() { }

        #endregion

        #region public properties

        public override bool DataLoaded { get { return _DataLoaded; } set { _DataLoaded = value; } }

        List<SensorSet> _Data = new List<SensorSet>();

        public override List<SensorSet> Data { get { return _Data; } set { _Data = value; } }

        string _Format = "Scratch5";

        public override string Format { get { return _Format; } }

        float _Version = 5.0f;

        public override float Version { get { return _Version; } }

        SensorSet _Tare = new SensorSet();

        public override SensorSet Tare { get { return _Tare; } set { _Tare = value; } }


        public override string ReadError { get { return _ReadError; } }

        /// <summary>
        /// The same cached scan as Scratch5Db.ScratchFound: the first read sets StartDataPoint from
        /// the Record of the first record flagged as testing.
        /// </summary>
        public override bool ScratchFound
        {
            get
            {
                if (ScratchFoundCache)
                    return _ScratchFound;

                ScratchFoundCache = true;
                _ScratchFound = false;

                foreach (var d in this.Data)
                {
                    if (d.Raw.Virtual.IsTesting)
                    {
                        Parameters.StartDataPoint = (int)d.Raw.Virtual.Record;
                        _ScratchFound = true;
                        break;
                    }
                }

                return _ScratchFound;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Filename"></param>
        /// <returns>true if the the file name points to a compressed scratch5 json file</returns>
        public override bool CheckFormat(string Filename)
        {
            // Checks by loading: DiskPath must be set first because Load reads from it, and a
            // decompression or JSON failure becomes false. A successful check leaves the file
            // fully loaded into this object.
            try
            {
                this.DiskPath = Filename;
                Load();
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        public override void ReadFile(string Filename)
        {
        }

        /// <summary>
        /// Decompresses the file at DiskPath into a temporary Scratch5, then copies its parameters,
        /// records, tare, format and version into this object. DataLoaded becomes true only after
        /// every step succeeds, since any exception escapes before that. Parameters is rebuilt
        /// member by member, so any TestParameters member not listed keeps the value the
        /// TestParameters constructor gives it.
        /// </summary>
        public override void Load()
        {

            var ss = Newtonsoft.Json.JsonConvert.DeserializeObject<Scratch5>(DataFile.DecompressStringFromFile(this.DiskPath));

            this.Parameters = new TestParameters()
            {
                CaptureRateHz = ss.Parameters.CaptureRateHz,
                Comments = ss.Parameters.Comments,
                Date = ss.Parameters.Date,
                EndLoadN = ss.Parameters.EndLoadN,
                LeadInMm = ss.Parameters.LeadInMm,
                Mark = ss.Parameters.Mark,
                Mhc = ss.Parameters.Mhc,
                Name = ss.Parameters.Name,
                ReciprocationHz = ss.Parameters.ReciprocationHz,
                Reciprocations = ss.Parameters.Reciprocations,
                StartDataPoint = ss.Parameters.StartDataPoint,
                StartLoadN = ss.Parameters.StartLoadN,
                Stylus = ss.Parameters.Stylus,
                VelocityMmPerS = ss.Parameters.VelocityMmPerS
            }; // Populate Test Parameters
            this._Data = ss.Data; //Populate Data as a series of sensor sets
            this._DataLoaded = true;
            this._Format = ss.Format;
            this._Tare = ss.Tare; // Copy Tare data
            this._Version = ss.Version;
        }

        public override void UnLoad()
        {
            _Data.Clear();
            _Data = null;
        }

        /// <summary>
        /// Writes the public state as JSON and compresses it to FileName, the form Load reads back;
        /// FileName is used as given, with no extension added.
        /// </summary>
        public override void Serialize(string FileName)
        {
            var tmpJson = Newtonsoft.Json.JsonConvert.SerializeObject(this);

            DataFile.CompressStringToFile(FileName, tmpJson);
        }
        #endregion
    }
}
