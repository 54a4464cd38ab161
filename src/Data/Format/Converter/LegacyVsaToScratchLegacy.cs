/*
 * Turns every scratch of a VSA ScratchProject into a ScratchLegacy keyed by scratch name. For each
 * scratch it copies four parallel sample arrays into one SensorSet per index, fills parameters,
 * stylus and mark geometry, sets an empty tare, and asks the new ScratchLegacy for its start
 * point. Only then can the last loop turn each record into millimetres, since that loop reads
 * StartDataPoint.
 */
using CyvaRex.Data.Sensors;
using CyvaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using VSA;
using CyvaRex.Data;

namespace CyvaRex.Data.Format.Converter
{
    public class LegacyVsaToScratchLegacy
    {
        public static Dictionary<string, ScratchLegacy> ConvertData(ScratchProject vsaProject)
        {
            Dictionary<string, ScratchLegacy> scratches = new Dictionary<string, ScratchLegacy>();
            // LEGACY
            foreach (Scratch scratch in vsaProject.scratches)
            {                
                List<SensorSet> data = new List<SensorSet>();
                // The count comes from ZLoad alone, but XLoad, ZPos and XPos are read at the same
                // index, so each must hold at least as many entries.
                for (int i = 0; i < scratch.scratchData.data.ZLoad.Count(); i++)
                {
                    SensorSet sensorSet = new SensorSet();
                    sensorSet.Raw.Analog = new AnalogSensorSet();
                    sensorSet.Raw.Virtual = new VirtualSensorSet();
                    sensorSet.Scaled = new AnalogSensorSet();

                    sensorSet.Raw.Virtual.Record = i;
                    // Raw and scaled get the same value, so the legacy samples are used unscaled.
                    sensorSet.Scaled.NormalLoad = sensorSet.Raw.Analog.NormalLoad = scratch.scratchData.data.ZLoad[i];
                    sensorSet.Scaled.TangentionalLoad = sensorSet.Raw.Analog.TangentionalLoad = scratch.scratchData.data.XLoad[i];
                    sensorSet.Scaled.Depth = sensorSet.Raw.Analog.Depth = scratch.scratchData.data.ZPos[i];
                    sensorSet.Scaled.LateralPosition = sensorSet.Raw.Analog.LateralPosition = scratch.scratchData.data.XPos[i];
                    data.Add(sensorSet);
                }

                ScratchLegacy scratchLegacy = new ScratchLegacy()
                {
                    Data = data,
                    Parameters = new TestParameters(),
                };

                scratchLegacy.Parameters.CaptureRateHz = scratch.scratchData.rate;
                scratchLegacy.Parameters.Comments = "";
                // This is the time of conversion, not of the scratch.
                scratchLegacy.Parameters.Date = DateTime.Now;
                scratchLegacy.Parameters.Name = scratch.scratchName;
                scratchLegacy.ScratchFound = true;
                scratchLegacy.Parameters.VelocityMmPerS = scratch.scratchData.velocity;
                // The tip width becomes the stylus radius here and the mark's nominal width below.
                scratchLegacy.Parameters.Stylus = new Styli()
                {
                    Dimensions = new Dictionary<string, double>()
                    {
                        { "radius", scratch.scratchData.tipWidth }
                    }
                };
                scratchLegacy.Parameters.Mark = new MarkGeometry()
                {
                    LengthMm = scratch.scratchData.lengthmm,
                    NominalWidth = scratch.scratchData.tipWidth,
                    SourceImageDpmm = DataFile.DpiMm300
                };
                scratchLegacy.Tare = new SensorSet();
                scratchLegacy.Tare.Scaled = new AnalogSensorSet();
                // A new RawSensors leaves its Virtual, Analog and Digital sets null.
                scratchLegacy.Tare.Raw = new RawSensors();
                scratchLegacy.Tare.Tared = new AnalogSensorSet();
                // The cast to int drops any fraction of the start point.
                scratchLegacy.Parameters.StartDataPoint = (int)scratchLegacy.CalculateScratchStart();

                for (int i = 0; i < data.Count; i++)
                {
                    // Records counted from the start, divided by the rate, give seconds, and times
                    // velocity give mm: at 100 Hz and 10 mm/s, 200 records after the start gives
                    // 20 mm and 100 before gives -10 mm.
                    data[i].Raw.Virtual.LateralPositionMm = ((i - scratchLegacy.Parameters.StartDataPoint) / scratchLegacy.Parameters.CaptureRateHz) * scratchLegacy.Parameters.VelocityMmPerS;
                }

                scratchLegacy.RawScannedRegion = scratch.preProcessedScratchRegion;
                scratchLegacy.AnalyzedRegion = scratch.processedImage;
                scratchLegacy.NormalLoadAtVisibility = scratch.MeanNormalLoadAtStart;

                // Dictionary.Add throws on a duplicate key, so two scratches with the same name
                // stop the conversion.
                scratches.Add(scratch.scratchName, scratchLegacy);
            }

            return scratches;
        }
    }
}
