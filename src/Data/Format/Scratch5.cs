/*
 * Holds Gen5 scratch test data and the Gen5 project database. Scratch5Db exposes the DataFile
 * members over an in-memory list of SensorSet records, and works out ScratchFound from the first
 * record flagged as testing. Scratch5Project makes a .sp5 SQLite file named after the project's
 * FileName, and lays down the project, testsystems, samples, marks and mark_data tables only when
 * it has just made that file. ScratchLegacy finds the scratch window from lateral position and
 * sets every record's IsTesting flag in or out of it. It leaves the window start in
 * Parameters.StartDataPoint for the analysis that follows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SQLite;
using CyvaRex.Data.Sensors;

namespace CyvaRex.Data.Format
{
    /// <summary>
    /// Gen5 SQLite3 database
    /// </summary>
    public class Scratch5Db : DataFile
    {
        public SQLiteConnection Database;

        bool _DataLoaded = false;
        string _ReadError;

        /// <summary>
        /// Set once ScratchFound has scanned Data; while it is true the getter returns the stored
        /// result, so clear it after Data or its IsTesting flags change to force a fresh scan.
        /// </summary>
        public bool ScratchFoundCache = false;

        #region private fields

        /// <summary>
        /// Result of the last ScratchFound scan; it has meaning only while ScratchFoundCache is
        /// true.
        /// </summary>
        public bool _ScratchFound = false;

        #endregion

        #region constructors

        public Scratch5Db(int MarkId = 1) { }

        #endregion

        #region public properties

        public override bool DataLoaded { get { return _DataLoaded; } set { _DataLoaded = value; } }

        List<SensorSet> _Data = new List<SensorSet>();

        public override List<SensorSet> Data { get { return _Data; } set { _Data = value; } }

        string _Format = "Scratch5.Sqlite3";

        public override string Format { get { return _Format; } }

        float _Version = 5.1f;

        public override float Version { get { return _Version; } }

        SensorSet _Tare = new SensorSet();

        public override SensorSet Tare { get { return _Tare; } set { _Tare = value; } }


        public override string ReadError { get { return _ReadError; } }

        /// <summary>
        /// The first read scans Data in order and stops at the first record with IsTesting set,
        /// copying that record's Record number into Parameters.StartDataPoint, so reading this
        /// property has a side effect. An empty Data gives false and leaves StartDataPoint alone.
        /// Example: if the first flagged record has Record 250, the result is true and
        /// StartDataPoint becomes 250.
        /// </summary>
        public override bool ScratchFound
        {
            get
            {
                if (ScratchFoundCache)
                    return _ScratchFound;

                // The cache flag is set before the scan, so a scan that finds nothing is also
                // remembered, as false, until ScratchFoundCache is cleared.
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
        /// Stores the path in DiskPath before calling Load, so Load can read from it; any exception
        /// thrown while loading comes back as false instead of escaping.
        /// </summary>
        public override bool CheckFormat(string Filename)
        {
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

        public override void Load()
        {
        }

        /// <summary>
        /// Clearing before dropping the reference also empties the list for anyone still holding it
        /// through Data; afterwards Data returns null until a new list is assigned.
        /// </summary>
        public override void UnLoad()
        {
            _Data.Clear();
            _Data = null;
        }

        public override void Serialize(string FileName)
        {
        }
        #endregion
    }

    /// <summary>
    /// TestProject whose Serialize writes to an SQLite database instead of a binary file; Database
    /// keeps the open connection between calls.
    /// </summary>
    public class Scratch5Project: TestProject {
        public SQLiteConnection Database;
        public bool FileOpened;
        /// <summary>
        /// Runs five CREATE TABLE statements on the open Database connection, which must already be
        /// open. They have no IF NOT EXISTS, so each throws if its table is already there, which is
        /// why Serialize calls this only for a file it has just made.
        /// </summary>
        private void CreateSchema()
        {
            // Key/value pairs for the project; UNIQUE on [key] makes a second row with the same
            // key fail to insert, and the brackets quote the column name key.
            string projectTable = @"CREATE TABLE project (
                    [key] CHAR (20)  UNIQUE,
                    value CHAR (200) 
                );";

            string testSystemsTable = @"CREATE TABLE testsystems (
                    system_name   VARCHAR (200) UNIQUE,
                    testsystem_id INTEGER       PRIMARY KEY AUTOINCREMENT
                );";

            // Each sample points at a row of testsystems through testsystem_id and may carry image
            // bytes.
            string samplesTable = @"CREATE TABLE samples (
                    sample_id     INTEGER PRIMARY KEY AUTOINCREMENT,
                    testsystem_id INTEGER REFERENCES testsystems (testsystem_id),
                    image_data    BLOB
                );";

            // One row per mark, with mark_name UNIQUE; besides the geometry columns, it holds
            // values that match TestParameters members used elsewhere: start data point, date,
            // velocity, start and end load, lead-in, reciprocations, MHC, capture rate, comments
            // and stylus.
            string marksTable = @"CREATE TABLE marks (
                    mark_id                             INTEGER        PRIMARY KEY AUTOINCREMENT,
                    mark_name                           VARCHAR (100)  UNIQUE,
                    geometry_start_x                    DOUBLE,
                    geometry_start_y                    DOUBLE,
                    geometry_end_x                      DOUBLE,
                    geometry_end_y                      DOUBLE,
                    geometry_length_mm                  DOUBLE,
                    geometry_nominal_width_mm           DOUBLE,
                    geometry_analysis_region_image_data BLOB,
                    geometry_source_dpmm                INTEGER,
                    start_data_point                    INTEGER,
                    date_time                           DATETIME,
                    velocity_mm_per_s                   DOUBLE,
                    start_load_n                        DOUBLE,
                    end_load_n                          DOUBLE,
                    lead_in_mm                          DOUBLE,
                    reciprocations                      INTEGER,
                    reciprocations_hz                   DOUBLE,
                    mhc                                 INTEGER,
                    capture_rate_hz                     DOUBLE,
                    comments                            VARCHAR (1000),
                    stylus_name                         VARCHAR (50),
                    stylus_part_number                  VARCHAR (50),
                    stylus_type                         VARCHAR (50),
                    stylus_material                     VARCHAR (50),
                    stylus_dimensions                   VARCHAR (500),
                    test_type                           VARCHAR (30) 
                );";

            // One row per recorded sample set, tied to a mark by mark_id; the columns flatten the
            // raw virtual, raw analog, raw digital, tared and scaled values of a SensorSet.
            string markDataTable = @"CREATE TABLE mark_data (
                    mark_data_id                           INTEGER        PRIMARY KEY AUTOINCREMENT,
                    mark_id                                INTEGER,
                    tare_value                             BOOLEAN,
                    raw_virtual_port_open                  BOOLEAN,
                    raw_virtual_port_name                  VARCHAR (20),
                    raw_virtual_script_running             BOOLEAN,
                    raw_virtual_script_name                VARCHAR (50),
                    raw_virtual_script_step                VARCHAR (50),
                    raw_virtual_is_testing                 BOOLEAN,
                    raw_virtual_capture_data               BOOLEAN,
                    raw_virtual_data_capture_ready         BOOLEAN,
                    raw_virtual_machine_status             VARCHAR (20),
                    raw_virtual_machine_error              BOOLEAN,
                    raw_virtual_machine_halted             BOOLEAN,
                    raw_virtual_machine_halt_code          VARCHAR (50),
                    raw_virtual_machine_halt_message       VARCHAR (200),
                    raw_virtual_machine_error_code         VARCHAR (30),
                    raw_virtual_machine_error_message      VARCHAR (200),
                    raw_virtual_record                     INTEGER,
                    raw_virtual_test_time                  INTEGER,
                    raw_virtual_recorded_time              INTEGER,
                    raw_virtual_lateral_position_mm        DOUBLE,
                    raw_virtual_contrast                   DOUBLE,
                    raw_virtual_scof                       DOUBLE,
                    raw_virtual_application                VARCHAR (1000),
                    raw_analog_tangential_load             DOUBLE,
                    raw_analog_normal_load                 DOUBLE,
                    raw_analog_lateral_position            DOUBLE,
                    raw_analog_depth                       DOUBLE,
                    raw_analog_field_position              DOUBLE,
                    raw_analog_aux1                        DOUBLE,
                    raw_analog_aux2                        DOUBLE,
                    raw_digital_fastinput                  INTEGER,
                    raw_digital_head_left_bump_sensor      BOOLEAN,
                    raw_digital_head_right_bump_sensor     BOOLEAN,
                    raw_digital_generator_low_bump_sensor  BOOLEAN,
                    raw_digital_generator_high_bump_sensor BOOLEAN,
                    raw_digital_head_index_out_bump_sensor BOOLEAN,
                    raw_digital_head_index_in_bump_sensor  BOOLEAN,
                    raw_digital_puncture                   BOOLEAN,
                    raw_digital_load_generator_solenoid    BOOLEAN,
                    raw_digital_interlock_enclosure        BOOLEAN,
                    raw_digital_air_pressure               BOOLEAN,
                    raw_digital_aux1                       BOOLEAN,
                    raw_digital_aux2                       BOOLEAN,
                    raw_digital_power_on_state             BOOLEAN,
                    raw_digital_power_available_state      BOOLEAN,
                    raw_digital_energize_machine           BOOLEAN,
                    tared_tangential_load                  DOUBLE,
                    tared_normal_load                      DOUBLE,
                    tared_lateral_position                 DOUBLE,
                    tared_depth                            DOUBLE,
                    tared_field_position                   DOUBLE,
                    tared_aux1                             DOUBLE,
                    tared_aux2                             DOUBLE,
                    scaled_tangential_load                 DOUBLE,
                    scaled_normal_load                     DOUBLE,
                    scaled_lateral_position                DOUBLE,
                    scaled_depth                           DOUBLE,
                    scaled_field_position                  DOUBLE,
                    scaled_aux1                            DOUBLE,
                    scaled_aux2                            DOUBLE
                );";

            // The statements run in the order declared, each on a new command; an exception from
            // one stops the rest and leaves the tables already made in place.
            SQLiteCommand cmd = new SQLiteCommand(projectTable, Database);
            cmd.ExecuteNonQuery();

            cmd = new SQLiteCommand(testSystemsTable, Database);
            cmd.ExecuteNonQuery();

            cmd = new SQLiteCommand(samplesTable, Database);
            cmd.ExecuteNonQuery();

            cmd = new SQLiteCommand(marksTable, Database);
            cmd.ExecuteNonQuery();

            cmd = new SQLiteCommand(markDataTable, Database);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a Scratch5Project reference; a
        /// call through a TestProject reference reaches the binary TestProject.Serialize instead.
        /// The database path is this.FileName with .sp5 appended, e.g. FileName "run1" opens
        /// run1.sp5, which SQLite resolves against the working directory unless FileName holds a
        /// full path.
        /// </summary>
        public new void Serialize(string fileName = null)
        {
            // Existence is checked before CreateFile, because once CreateFile has made the file
            // the schema step could no longer tell a new database from an existing one.
            bool newFile = !File.Exists(this.FileName + ".sp5");
            if (newFile)
            {
                SQLiteConnection.CreateFile(this.FileName + ".sp5");
            }

            // Any earlier connection is closed before it is replaced, so its file handle is not
            // left open; the ?. skips this on the first call, when Database is null.
            this.Database?.Close();
            this.Database = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = this.FileName + ".sp5", Version = 3 }.ConnectionString);

            // The connection stays open after Serialize returns, kept in Database for later
            // commands.
            this.Database.Open();

            if (newFile)
            {
                CreateSchema();
            }
        }

        public static new Scratch5Project Deserialize(string fileName)
        {
            var proj = new Scratch5Project();
            return proj;

        }

    }

    /// <summary>
    /// Gen5 legacy data format
    /// </summary>
    [Serializable]
    public class ScratchLegacy : DataFile
    {

        /// <summary>
        /// Set only by CalculateScratchStart or the ScratchFound setter.
        /// </summary>
        bool _ScratchFound = false;
        List<SensorSet> _Data = new List<SensorSet>();        
        /// <summary>
        /// Has no initial value, so Tare is null until something assigns it.
        /// </summary>
        SensorSet _Tare;

        public override List<SensorSet> Data
        {
            get
            {
                return _Data;
            }

            set
            {
                _Data = value;
            }
        }

        public override bool ScratchFound { get => _ScratchFound; set => _ScratchFound = value; }
        public override SensorSet Tare { get => _Tare; set => _Tare = value; }
        /// <summary>
        /// The format name is fixed; the setter throws away whatever is assigned.
        /// </summary>
        public override string Format { get => "ScratchLegacy"; set { } }

        /// <summary>
        /// Picks a window of Parameters.DataPoints records and flags them as testing: it finds the
        /// first record whose absolute scaled lateral position reaches a quarter of the mark
        /// length, backs up a quarter window, adds the lead-in pad and clamps. Example: LengthMm
        /// 10, DataPoints 400, 1000 records, first hit at 300: quarter is 2, start is 300 - 100 =
        /// 200; LeadInMm 50 with CaptureRateHz 1000 adds 50, giving 250, so records 250 to 649
        /// become testing.
        /// </summary>
        public override double CalculateScratchStart()
        {
            int s;

            // The cast truncates: a 10 mm mark gives 2, not 2.5, and a mark under 4 mm gives 0,
            // which the first record always reaches.
            double quarter = (int)(Parameters.Mark.LengthMm / 4.0);

            for (s = 0; s < Data.Count; s++)
            {
                if (Math.Abs(Data[s].Scaled.LateralPosition) >= quarter)
                {
                    break;
                }
            }

            // When no record reaches the threshold, s ends at Data.Count; the window must also fit
            // after s, otherwise the scratch is reported as not found and the start goes back to
            // 0.
            if ((s + Parameters.DataPoints) > Data.Count)
            {
                _ScratchFound = false;
                Parameters.StartDataPoint = 0;
            }
            else
            {
                _ScratchFound = true;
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

            // The three loops rewrite IsTesting on every record, so no flag from an earlier call
            // survives; when no scratch is found, the window starting at record 0 is still the one
            // flagged.
            for (int i = 0; i < Parameters.StartDataPoint; i++)
            {
                Data[i].Raw.Virtual.IsTesting = false;
            }
            // The i < Data.Count bound keeps the loop inside the list when the window runs past
            // the end, which the not-found case allows when there are fewer than DataPoints
            // records.
            for (int i = Parameters.StartDataPoint; i < Parameters.StartDataPoint + Parameters.DataPoints && i < Data.Count; i++)
            {
                Data[i].Raw.Virtual.IsTesting = true;
            }
            for (int i = Parameters.StartDataPoint + Parameters.DataPoints; i < Data.Count; i++)
            {
                Data[i].Raw.Virtual.IsTesting = false;
            }

            // The returned start index is the same value left in Parameters.StartDataPoint.
            return Parameters.StartDataPoint;
        }
    }
}
