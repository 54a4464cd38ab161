using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace CyvaRex.Data.Sensors
{
    /// <summary>
    /// Raised by SensorData with the running tare once the tare window fills.
    /// </summary>
    public delegate void TareCompleteHandler(AnalogSensorSet Tare);

    /// <summary>
    /// Calibration curve for one analog sensor. Each reading is stored as {value, normalized
    /// voltage}. Process joins the readings into line segments with the value on X and the
    /// normalized voltage on Y, so ScaleValue looks values up with FindX.
    /// </summary>
    [Serializable]
    public class Scale: System.Runtime.Serialization.ISerializable
    {
        public string MachineSerialNumber;
        public double Low;
        public double High;
        public List<double[]> Readings;
        public List<LineSegment> Segments;
        public bool Scaled;
        public AnalogSensors Sensor;

        /// <summary>
        /// Restores the fields written by GetObjectData, so the key names here must match those
        /// keys exactly.
        /// </summary>
        public Scale(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            Low = (double)info.GetValue("Low", typeof(double));
            High = (double)info.GetValue("High", typeof(double));
            Scaled = (bool)info.GetValue("Scaled", typeof(bool));
            Readings = (List<double[]>)info.GetValue("Readings", typeof(List<double[]>));
            Sensor = (AnalogSensors)info.GetValue("Sensor", typeof(AnalogSensors));
            Segments = (List<LineSegment>)info.GetValue("Segments", typeof(List<LineSegment>));
        }

        /// <summary>
        /// Readings and Segments are new lists, but the double[] readings inside them are shared
        /// with this scale, so editing one in place changes both.
        /// </summary>
        public Scale Copy()
        {
            Scale copy = new Scale();
            copy.Low = Low;
            copy.High = High;
            copy.Readings.AddRange(Readings);
            copy.Segments.AddRange(Segments);
            copy.Sensor = Sensor;
            copy.Scaled = Scaled;
            return copy;
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue("Low", Low);
            info.AddValue("High", High);
            info.AddValue("Scaled", Scaled);
            info.AddValue("Readings", Readings);
            info.AddValue("Segments", Segments);
            info.AddValue("Sensor", Sensor);
        }

        /// <summary>
        /// The default range is -10 V to 10 V. With no segments, ScaleValue passes in-range
        /// voltages through unchanged.
        /// </summary>
        public Scale()
        {
            Low = -10.0;
            High = 10.0;
            Readings = new List<double[]>();
            Segments = new List<LineSegment>();
        }

        /// <summary>
        /// Builds a straight-line scale from a slope and intercept by taking readings at both ends
        /// of the range. Example: m = 2 and YIntercept = 1 give readings {-19, 0.0} and {21, 1.0}.
        /// </summary>
        public Scale(double m, double YIntercept)
        {
            Low = -10.0;
            High = 10.0;
            Readings = new List<double[]>();
            Segments = new List<LineSegment>();

            AddReading(Low, Low * m + YIntercept);
            AddReading(High, High * m + YIntercept);

            Process();
        }

        /// <summary>
        /// Clears added readings.
        /// </summary>
        public void Clear()
        {
            Readings.Clear();
            Segments.Clear();
            Scaled = false;
        }

        /// <summary>
        /// Adds a calibration voltage voltage value.
        /// </summary>
        /// <param name="Voltage">Voltage.  For PDMS displacement sensors, this is in inches.  All others are in pounds</param>
        /// <param name="Value">Value corresponding to the voltage.  Voltage normalized to the highest measurable value</param>
        public void AddReading(double Voltage, double Value)
        {
            // The value goes first because Process sorts and builds segments on index 0.
            double[] reading = new double[] { Value, NormalizeVoltage(Voltage) };
            Readings.Add(reading);
        }

        /// <summary>
        /// De-normalize normalized voltage
        /// </summary>
        /// <param name="NVoltage"></param>
        /// <returns></returns>
        public double DeNormalizeVoltage(double NVoltage)
        {
            // Inverse of NormalizeVoltage. With Low = -10 and High = 10, 0.75 becomes 5.
            return (NVoltage * (High - Low)) + Low;
        }

        private double NormalizeVoltage(double Voltage)
        {
            // Maps Low..High onto 0..1, so 5 V with the default range gives 0.75. Voltages outside
            // the range land below 0 or above 1.
            return (Voltage - Low) / (High - Low);
        }

        public double DeScaleValue(double ScaledValue)
        {
            return 0;
        }

        /// <summary>
        /// Scales a value of the stored scale.  Determines the correct value using a stitched together line segement method.
        /// </summary>
        /// <param name="VoltageReadingRaw">Raw voltage un-prepped reading</param>
        /// <returns>scaled value</returns>
        public double ScaleValue(double VoltageReadingRaw)
        {
            // These sentinels survive only when no segment touches normalized 0 or 1.
            double MinLimit = 10000;    //Impossible values
            double MaxLimit = -10000;
            double value = VoltageReadingRaw;

            // The first segment whose bounds hold the normalized voltage wins, so the segment
            // order Process leaves matters. Along the way, the end segments' values for this same
            // input are kept as the out-of-range fallback.
            foreach (LineSegment segment in Segments)
            {
                value = segment.FindX(NormalizeVoltage(VoltageReadingRaw));
                if (segment.Y2 == 1.0)
                    MaxLimit = value;

                if (segment.Y1 == 0.0)
                    MinLimit = value;

                if (segment.Bounds(NormalizeVoltage(VoltageReadingRaw)))
                    return value;
            }


            // Compared against the raw voltage, not the normalized one. At or beyond a range end,
            // the result is the matching end segment's line evaluated at the input. With no
            // segments, it is the sentinel.
            if (Low >= VoltageReadingRaw)
            {
                value = MinLimit;
            }
            if (High <= VoltageReadingRaw)
            {
                value = MaxLimit;
            }

            // Reached for an in-range voltage that no segment bounds. The value then comes from
            // the last segment, or is the raw voltage when there are no segments.
            return value;
        }


        /// <summary>
        /// Process the readings of a depth trial into a linear segment graph.
        /// </summary>
        /// <returns>True if the depth processing method was successfull, false otherwise.</returns>
        public bool ProcessDepthCalibration()
        {
            //The tool is set on the sample that has a zeroed out sensor output. 
            //Readings:
            //  [0][0] - Value corresponding to the voltage reading for 0 depth  m=0, y=10
            //Depth Calibration
            //  [1][0] - Voltage reading for 1 inch of depth                m = value/voltage
            //  [1][1] - Voltage change per voltage
            //Find the depth calibration.  Array position does not matter.
            Segments.Clear();
            // Needs exactly three readings: one with value 0.0 as the zero reference, plus two
            // depth readings in any order. A false return leaves Segments empty and does not touch
            // Scaled.
            if (this.Readings.Count != 3)
                return false;   //Insufficient data

            //Find the Y value corresponding with Reading 0.
            int Zeroindex = -1;
            // The match is on an exact 0.0 value, and only the first such reading is used.
            for (int index = 0; index < 3; index++)
            {
                if (this.Readings[index][0] == 0.0)
                {
                    Zeroindex = index;
                    break;
                }
            }
            if (Zeroindex < 0)
                return false;

            // From here on Readings is rewritten, and the three readings passed in are not kept.
            double[] Zerodata = this.Readings[Zeroindex];
            this.Readings.RemoveAt(Zeroindex);

            // Depth slope is the difference of the two depth values times 25400, over their
            // voltage difference. Multiplying normalized differences by High - Low turns them back
            // into volts because Low cancels. Example: normalized 0.6 and 0.7 with the default
            // range differ by 2 V.
            double dV = (this.Readings[0][0] - this.Readings[1][0]) * 25400.0;
            double dU = (this.Readings[0][1]-this.Readings[1][1]) * (High-Low);
            // Equal voltages on the two depth readings make dU zero, and the slope becomes
            // infinite or NaN.
            double mp = dV / dU;
            // The zero reading's stored voltage is normalized, so it goes back into volts first.
            double b = -1.0 * mp * DeNormalizeVoltage(Zerodata[1]);
            //This calculates the depth
            this.Readings.Clear();

            double Y = (Low + (High - Low) / 4.0) * mp + b;

            double Y2 = (High - (High - Low) / 4.0) * mp + b;
            // The zero reading goes back unchanged because its voltage is already normalized.
            // Passing it through AddReading would normalize it twice.
            this.Readings.Add(Zerodata);

            // The new points sit a quarter of the range in from each end, which is -5 V and 5 V
            // with the default range.
            AddReading(Low + ((High - Low) / 4.0), Y);
            AddReading(High - ((High - Low) / 4.0), Y2);
            this.Process();

            return true;
        }

        /// <summary>
        /// Upon the completion of adding voltage readings, the scale will need to be made.
        /// </summary>
        public void Process()
        {
            // Needs at least two readings; with fewer, Segments[0] throws
            // ArgumentOutOfRangeException.
            Segments.Clear();
            // Sorting by value makes each segment join neighbouring values, which ScaleValue's
            // first-match search depends on.
            this.Readings.Sort(delegate (double[] d1,double[] d2)
            {
                return d1[0].CompareTo(d2[0]);
            });

            for (int x = 0; x < this.Readings.Count - 1; x++)
            {
                Segments.Add(new LineSegment(Readings[x][0], Readings[x][1], Readings[x + 1][0], Readings[x + 1][1]));
            }

            // Stretches the first and last segments so that together they reach normalized 0 and
            // 1. The slope sign decides which end of a segment faces the range limit. ScaleValue
            // takes its out-of-range limits from the segments touching 0 and 1.
            if (Segments[0].m > 0)
            {
                if (Segments[0].Y1 > 0.0)
                    Segments.Insert(0,Segments[0].Extend(0.0));
            }
            else
            {
                if (Segments[0].Y2 < 1.0)
                    Segments.Insert(0,Segments[0].Extend(1.0));
            }

            // This checks whichever segment is now last, which is still the original last one even
            // after an insert at the front.
            if (Segments[Segments.Count - 1].m > 0)
            {
                if (Segments[Segments.Count - 1].Y2 < 1.0)
                    Segments.Add(Segments[Segments.Count - 1].Extend(1.0));
            }
            else
            {
                if (Segments[Segments.Count - 1].Y1 > 0.0)
                    Segments.Add(Segments[Segments.Count - 1].Extend(0.0));
            }

            // Set only here; Clear is the only place that resets it.
            Scaled = true;

        }
    }

    /// <summary>
    /// Shared acquisition state. Every public method that changes state locks on the captured list,
    /// so Append, taring and capture changes never interleave.
    /// </summary>
    [Serializable]
    public class SensorData
    {
        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public event TareCompleteHandler TareComplete = delegate { };   //Fires when the tare data is loaded.

        protected List<SensorSet> captured;                                 //Captured set of datapoints
        protected SensorSet[] buffer;                                       //All captured data
        protected AnalogSensorSet[] tareBuffer;                             //Tare captured values.
        protected AnalogSensorSet tare;                                     //Tare setting
        protected int tareSize;                                             //Number of records to use for tare
        protected int blockSize;                                            //Number of records taken as a block

        protected int bufferSize;                                           //Number of sets of capacity
        protected bool captureData;                                         //True if data is to be captured, false otherwise
        protected int dataCaptureRate;
        protected int bufferCaptureRate;                                    //Capture rate for the circular buffer
        protected int currentBufferIndex;                                   //Index of where to inserting new data.
        protected int currentTareBufferIndex;                               //Index to be used for tare buffer
        protected int modulus;                                              //Modulus used to store only values when module 0 given the correct hardware speed and capture rate
        protected int modCapture;                                           //Incremernting value for modules
        protected int tareRecordCount;                                      //Count for the number of records used to decide if a tare has been taken.
        protected int dataRecordCount;                                      //The number of records recorded from the start.
        protected Dictionary<AnalogSensors, Scale> scales;                  //Scales for my sensors
        protected bool isAcquiring;

        public bool IsAcquiring { get { return isAcquiring; } }
        /// <summary>
        /// Hands out the same list that Append adds to and locks on, not a copy.
        /// </summary>
        public List<SensorSet> Captured { get { return captured; } }

        /// <summary>
        /// Creates a sensor data object to be stored in the shared data exchange.
        /// 
        /// Setting up the greatest value to use for data recording, i.e., (HardwareSpeed / samplesPerSecond), 
        /// will force the underlying data capture routine to save every record without the extra checking.
        /// </summary>
        /// <param name="BufferSize">Size of records to hold in total.  This is for a circular buffer, so as records get added, the old records get removed.</param>
        /// <param name="BlockSize">Number of records to take as to create a single record.  i.e. Average every 5 samples into one.</param>
        /// <param name="BufferCaptureRate">Capture rate of records to hold in a given second.  This is for a circular buffer, to ensure space for records when captured for display (graphs).</param>
        public SensorData(int BufferSize, int BlockSize, int BufferCaptureRate, int TareSize, Dictionary<AnalogSensors,Scale> Scales)
        {
            captured = new List<SensorSet>();
            buffer = new SensorSet[BufferSize];
            // The tare buffer is sized by BufferSize but indexed modulo TareSize, so TareSize must
            // not exceed BufferSize. Both must be nonzero, or the modulo in Append throws
            // DivideByZeroException.
            tareBuffer = new AnalogSensorSet[BufferSize];

            this.bufferSize = BufferSize;
            this.tareSize = TareSize;
            this.blockSize = BlockSize;
            
            this.tare = new AnalogSensorSet();

            // Starting the data rate equal to the buffer rate gives a modulus of 1, so every
            // record is captured.
            this.dataCaptureRate = BufferCaptureRate;       //Record proper data (buffer based)
            this.bufferCaptureRate = BufferCaptureRate;       //Record proper data (buffer based)

            // The caller's dictionary is kept and filled in place with a default scale for any
            // sensor it lacks.
            this.scales = Scales;
            foreach (AnalogSensors sensor in Enum.GetValues(typeof(AnalogSensors)))
            {
                if (!Scales.ContainsKey(sensor))
                    scales.Add(sensor, new Scale());
            }
        }

        /// <summary>
        /// Appends new data to 
        /// </summary>
        public void Append(List<RawSensors> RawData)
        {
            // The whole batch runs under one lock, so readers never see a half-applied batch.
            lock (captured)
            {
                List<SensorSet> normalized = new List<SensorSet>();

                foreach (var item in RawData)
                {
                    AnalogSensorSet scaled = new AnalogSensorSet();
                    AnalogSensorSet tared = new AnalogSensorSet();

                    //Convert raw values to engineering values
                    foreach (AnalogSensors sensor in Enum.GetValues(typeof(AnalogSensors)))
                    {
                        scaled[sensor] = scales[sensor].ScaleValue(item.Analog[sensor]);
                        // Every reading in a batch is tared with the tare as it stood before the
                        // batch, because the tare only moves in the loop below.
                        tared[sensor] = scaled[sensor] - tare[sensor];
                    }

                    normalized.Add(new SensorSet() { Raw = item, Scaled = scaled, Tared = tared });
                }

                //Save normalized data into our buffers:
                foreach (SensorSet set in normalized)
                {
                    //Store in a circular buffer for GUI Refreshing
                    buffer[currentBufferIndex % bufferSize] = set;
                    // Kept wrapped so the index never grows past bufferSize.
                    currentBufferIndex = (currentBufferIndex + 1) % bufferSize;
                    dataRecordCount++;

                    //Tare calculation
                    AnalogSensorSet tareValues = tareBuffer[currentTareBufferIndex % tareSize] ?? new AnalogSensorSet();
                    //Add new record to the average load, remove oldest
                    tareBuffer[currentTareBufferIndex % tareSize] = set.Scaled;
                    // Running mean over the last tareSize scaled readings. The slot about to be
                    // overwritten holds the oldest reading, so its share leaves as the new share
                    // enters; an empty slot counts as zero. Example with tareSize 4: a new 2.0
                    // replacing 1.0 moves the tare by 0.5 - 0.25 = 0.25.
                    foreach (AnalogSensors sensor in Enum.GetValues(typeof(AnalogSensors)))
                    {
                        tare[sensor] += (set.Scaled[sensor]/tareSize) - (tareValues[sensor]/tareSize);
                    }
                    tareRecordCount++;
                    currentTareBufferIndex = (currentTareBufferIndex + 1) % tareSize;
                    // Fires once, on the record that fills the window. Handlers run inside the
                    // lock, so other threads calling in wait until they return.
                    if (tareRecordCount == tareSize)
                        TareComplete(tare);
                }

                //Grab incoming sets and add them to the capture list if needed at the correct 
                if (captureData)
                {
                    //If the ratio is set to record all records, then there is no need to
                    //Mod the results.  Add all records appended to the captured variable.
                    if (modulus <= 1)
                        captured.AddRange(normalized);
                    else
                    {
                        //Grab the appropriate records from the list.
                        foreach (SensorSet item in normalized)
                        {
                            // modCapture carries over between calls, so the one-in-modulus pattern
                            // continues across batch boundaries. Example: modulus 4 keeps records
                            // 0, 4 and 8 of the stream.
                            if (modCapture == 0)
                                captured.Add(item);

                            modCapture = (modCapture + 1) % modulus;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True if the tare buffer has been filled and data is being acquired
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            lock (captured)
            {
                // True from the record that raises TareComplete on.
                return (tareRecordCount >= tareSize) && isAcquiring;
            }
        }

        /// <summary>
        /// Clears all data from the buffer to force a re-taring
        /// </summary>
        public void Tare()
        {
            lock (captured)
            {
                // The window is emptied and restarts from a zero tare, and TareComplete fires
                // again after another tareSize records.
                tareRecordCount = 0;
                tare = new AnalogSensorSet();
                Array.Clear(tareBuffer, 0, tareBuffer.Length);
            }
        }

        public void DataAcquisition(bool Acquiring)
        {
            lock (captured)
            {
                isAcquiring = Acquiring;
            }
        }

        /// <summary>
        /// Starts Capturing data
        /// </summary>
        /// <param name="DataCaptureRate">Rate of capture.  If not set (or captureRate exceeds buffer capture rate), then the bufferCaptureRate is used (which is all).</param>
        public void StartDataCapture(int? DataCaptureRate)
        {
            //Skip a record, capture x records per second.
            lock (captured)
            {
                // When not acquiring, the call does nothing: captured keeps its contents and
                // capture stays off.
                if (isAcquiring)        //only capture data when I am acquiring data.
                {
                    captured.Clear();
                    captureData = true;
                    if (DataCaptureRate != null)
                    {
                        // A null, zero, negative or too-high rate keeps the previous data rate,
                        // which is the buffer rate after StopDataCapture.
                        if ((DataCaptureRate > 0) && (DataCaptureRate <= bufferCaptureRate))
                            dataCaptureRate = DataCaptureRate.Value;
                    }
                    // Integer division. A buffer rate of 100 and a data rate of 25 keep every 4th
                    // record; a data rate of 30 gives 3, so about 33 records per second are kept.
                    modulus = bufferCaptureRate / dataCaptureRate;       //Skip a specific record
                    modCapture = 0;
                }
            }
        }

        /// <summary>
        /// Stop capturing data.
        /// </summary>
        public void StopDataCapture()
        {
            lock (captured)
            {
                //Don't captured anymore data.
                captureData = false;
                // Resets the rate so the next start without a valid rate captures every record.
                dataCaptureRate = bufferCaptureRate;
            }
        }
    }

    [Serializable]
    public class SensorSet
    {
        public RawSensors Raw;
        public AnalogSensorSet Tared;
        public AnalogSensorSet Scaled;
    }

    /// <summary>
    /// Base limit with no band. Valid accepts anything, and Max, Min and TruncateValue all return
    /// Value.
    /// </summary>
    [Serializable]
    public class SensorLimit
    {
        private object value;

        private ConditionCheck check;
        private object range;         //High and low range away from the value to be true.  If range is 0, then value is looked at only.

        public object Value { get { return value; } }
        public ConditionCheck Check { get { return check; } }
        public object Range { get { return range; } }

        public virtual object HighLimit { get { return value; } }

        public virtual object LowLimit { get { return value; } }

        public SensorLimit(object Value, ConditionCheck Check, double Range)
        {
            this.value = Value;
            this.check = Check;
            // Range is held as a boxed double, which the double casts in AnalogSensorLimit rely
            // on.
            this.range = Range;
        }

        public virtual bool Valid(object v) { return true; }
        /// <summary>
        /// Clamps against the lower bound first, then the upper bound.
        /// </summary>
        public virtual object TruncateValue(object value) { return this.Max(this.Min(value)); }

        /// <summary>
        /// Returns a maximum value given a value that might exceed its range, or returns the maximum value allowed for its range.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public virtual object Max(object v = null) { return Value; }
        /// <summary>
        /// Returns a minimum value given a value that might exceed its range, or returns the maximum value allowed for its range.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public virtual object Min(object v = null) { return Value; }
    }

    [Serializable]
    public class VirtualSensorLimit : SensorLimit
    {
        /// <summary>
        /// The stored check is always ConditionCheck.Equivalent, whatever Check is passed.
        /// </summary>
        public VirtualSensorLimit(double Value, ConditionCheck Check, double Range)
            : base(Value, ConditionCheck.Equivalent, Range)
        {
        }
    }

    [Serializable]
    public class AnalogSensorLimit : SensorLimit
    {
        /// <summary>
        /// As in VirtualSensorLimit, Equivalent is stored whatever Check is passed.
        /// </summary>
        public AnalogSensorLimit(double Value, ConditionCheck Check, double Range)
            : base(Value, ConditionCheck.Equivalent, Range)
        {
        }

        /// <summary>
        /// Inclusive band of Value ± Range: Value 5 with Range 0.5 accepts 4.5 through 5.5. v must
        /// be a boxed double; a boxed int throws InvalidCastException on unboxing.
        /// </summary>
        public override bool Valid(object v)
        {
            if (((double)Value + (double)Range) >= (double)v && ((double)Value - (double)Range) <= (double)v)
                return true;

            return false;
        }

        /// <summary>
        /// With no argument, returns the upper bound. Otherwise clamps v down to it, so 6 becomes
        /// 5.5 in the example above.
        /// </summary>
        public override object Max(object v = null)
        {
            if (v == null)
                return ((double)Value + (double)Range);
            return Math.Min((double)Value + (double)Range, (double)v);
            }

        /// <summary>
        /// Mirror of Max. Clamps v up to the lower bound, so 4 becomes 4.5.
        /// </summary>
        public override object Min(object v = null)
        {
            if (v == null)
                return ((double)Value - (double)Range);
            return Math.Max((double)Value - (double)Range, (double)v);
        }

        public override object HighLimit { get { return (double)Value + (double)Range; } }

        public override object LowLimit { get { return (double)Value - (double)Range; } }
    }

    /// <summary>
    /// Machine state values addressed by VirtualSensors through the indexer. Each enum name except
    /// None must match a public field name, because SensorType looks fields up by that name.
    /// </summary>
    [Serializable]
    public class VirtualSensorSet
    {
        public VirtualSensorSet()
        {
        }

        /// <summary>
        /// Returns one string per enum value, in enum order, which is the order of DumpCsv's
        /// Virtual_ headers. Null reference fields become empty strings, and None becomes "N/A".
        /// Commas become semicolons, so that each value stays one CSV field.
        /// </summary>
        public string[] GetValues()
        {
            List<string> val = new List<string>();
            foreach (VirtualSensors sensor in Enum.GetValues(typeof(VirtualSensors)))
            {
                val.Add(this[sensor] == null ? "" : this[sensor].ToString().Replace(",", ";"));
            }

            return val.ToArray();
        }

        public Type SensorType(VirtualSensors sensor)
        {
            // GetField returns null for a name with no field, such as None, and FieldType then
            // throws NullReferenceException.
            return typeof(VirtualSensorSet).GetField(sensor.ToString()).FieldType;
        }

        /// <summary>
        /// Shallow copy: the Application KeyValuePair is copied, but its inner list is shared with
        /// the original.
        /// </summary>
        public VirtualSensorSet Copy()
        {
            VirtualSensorSet copy = new VirtualSensorSet();
            foreach (VirtualSensors sensor in Enum.GetValues(typeof(VirtualSensors)))
            {
                copy[sensor] = this[sensor];
            }

            return copy;
        }
        public object this[VirtualSensors Sensor]
        {
            get
            {
                switch (Sensor)
                {
                    case VirtualSensors.PortOpen:
                        return this.PortOpen;
                    case VirtualSensors.PortName:
                        return this.PortName;
                    case VirtualSensors.ScriptRunning:
                        return this.ScriptRunning;
                    case VirtualSensors.ScriptName:
                        return this.ScriptName;
                    case VirtualSensors.CaptureData:
                        return this.CaptureData;
                    case VirtualSensors.DataCaptureReady:
                        return this.DataCaptureReady;
                    case VirtualSensors.Status:
                        return this.Status;
                    case VirtualSensors.MachineError:
                        return this.MachineError;
                    case VirtualSensors.MachineHaltCode:
                        return this.MachineHaltCode;
                    case VirtualSensors.MachineHalted:
                        return this.MachineHalted;
                    case VirtualSensors.MachineHaltMessage:
                        return this.MachineHaltMessage;
                    case VirtualSensors.MachineErrorCode:
                        return this.MachineErrorCode;
                    case VirtualSensors.MachineErrorMessage:
                        return this.MachineErrorMessage;
                    case VirtualSensors.Record:
                        return this.Record;
                    case VirtualSensors.TestTime:
                        return this.TestTime;
                    case VirtualSensors.RecordedTime:
                        return this.RecordedTime;
                    case VirtualSensors.Contrast:
                        return this.Contrast;
                    case VirtualSensors.SCoF:
                        return this.SCoF;
                    case VirtualSensors.LateralPositionMm:
                        return this.LateralPositionMm;
                    case VirtualSensors.Application:
                        return this.Application;
                    case VirtualSensors.None:
                        // None has no backing field; reads give "N/A" and writes are ignored.
                        return "N/A";
                    case VirtualSensors.IsTesting:
                        return this.IsTesting;
                    case VirtualSensors.ScriptStep:
                        return this.ScriptStep;
                    default:
                        throw new Exception("Unrecognized sensor: " + Sensor.ToString());
                }
            }
            set
            {
                // The casts unbox exactly, so value must hold the field's own type. A boxed int
                // for Record throws InvalidCastException, and null throws NullReferenceException
                // for any value-type field.
                switch (Sensor)
                {
                    case VirtualSensors.PortOpen:
                        this.PortOpen = (bool)value;
                        break;
                    case VirtualSensors.PortName:
                        this.PortName = (string)value;
                        break;
                    case VirtualSensors.ScriptRunning:
                        this.ScriptRunning = (bool)value;
                        break;
                    case VirtualSensors.ScriptName:
                        this.ScriptName = (string)value;
                        break;
                    case VirtualSensors.CaptureData:
                        this.CaptureData = (bool)value;
                        break;
                    case VirtualSensors.DataCaptureReady:
                        this.DataCaptureReady = (bool)value;
                        break;
                    case VirtualSensors.Status:
                        this.Status = (MachineStatus)value;
                        break;
                    case VirtualSensors.MachineError:
                        this.MachineError = (bool)value;
                        break;
                    case VirtualSensors.MachineHaltCode:
                        this.MachineHaltCode = (Notifications)value;
                        break;
                    case VirtualSensors.MachineHaltMessage:
                        this.MachineHaltMessage = (string)value;
                        break;
                    case VirtualSensors.MachineHalted:
                        this.MachineHalted = (bool)value;
                        break;
                    case VirtualSensors.MachineErrorCode:
                        this.MachineErrorCode = (Errors)value;
                        break;
                    case VirtualSensors.MachineErrorMessage:
                        this.MachineErrorMessage = (string)value;
                        break;
                    case VirtualSensors.Record:
                        this.Record = (long)value;
                        break;
                    case VirtualSensors.TestTime:
                        this.TestTime = (long)value;
                        break;
                    case VirtualSensors.RecordedTime:
                        this.RecordedTime = (long)value;
                        break;
                    case VirtualSensors.Contrast:
                        this.Contrast = (double)value;
                        break;
                    case VirtualSensors.SCoF:
                        this.SCoF = (double)value;
                        break;
                    case VirtualSensors.LateralPositionMm:
                        this.LateralPositionMm = (double)value;
                        break;
                    case VirtualSensors.Application:
                        this.Application = (KeyValuePair<string,List<KeyValuePair<string,double>>>)value;
                        break;
                    case VirtualSensors.None:
                        break;
                    case VirtualSensors.IsTesting:
                        this.IsTesting = (bool)value;
                        break;
                    case VirtualSensors.ScriptStep:
                        this.ScriptStep = (string)value;
                        break;
                    default:
                        throw new Exception("Unrecognized sensor: " + Sensor.ToString());
                }
            }
        }

        public bool PortOpen;                       //Port Status
        public string PortName;                     //Port COM#
        public bool ScriptRunning;                  //Script Status
        public string ScriptName;
        public string ScriptStep;
        public bool IsTesting;
        public bool CaptureData;
        public bool DataCaptureReady;

        public MachineStatus Status;

        public bool MachineError;
        public bool MachineHalted;
        public Notifications MachineHaltCode;
        public string MachineHaltMessage;
        public Errors MachineErrorCode;
        public string MachineErrorMessage;

        public long Record;
        public long TestTime;
        public long RecordedTime;

        public double LateralPositionMm;
        public double Contrast;
        public double SCoF;
        public KeyValuePair<string,List<KeyValuePair<string,double>>> Application;
    }

}
