using CyvaRex.Data.Sensors;
using CyvaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using VSA;
using CyvaRex.Data;

namespace CyvaRex.Data.Format.Converter
{
    /// <summary>
    /// Converts scratches from the older analysis project format into ScratchLegacy records.
    /// </summary>
    public class LegacyVsaToScratchLegacy
    {
        /// <summary>
        /// Returns one record per scratch, keyed by scratch name. A duplicate name makes
        /// Dictionary.Add throw, which aborts the whole conversion.
        /// </summary>
        public static Dictionary<string, ScratchLegacy> ConvertData(ScratchProject vsaProject)
        {
            Dictionary<string, ScratchLegacy> scratches = new Dictionary<string, ScratchLegacy>();
            // LEGACY
            foreach (Scratch scratch in vsaProject.scratches)
            {                
                List<SensorSet> data = new List<SensorSet>();
                // The sample count comes from ZLoad alone. XLoad, ZPos and XPos are read at the
                // same index, so each must hold at least as many entries.
                for (int i = 0; i < scratch.scratchData.data.ZLoad.Count(); i++)
                {
                    SensorSet SensorData = new SensorSet();
                    // Raw is assigned in place, so its sub-sets must be created before the channel
                    // values are written into them.
                    SensorData.Raw.Analog = new AnalogSensorSet();
                    SensorData.Raw.Virtual = new VirtualSensorSet();
                    SensorData.Scaled = new AnalogSensorSet();

                    // Record holds the sample index, starting at zero.
                    SensorData.Raw.Virtual.Record = i;
                    // Raw and scaled channels receive the same value, so no scaling is applied to
                    // converted data.
                    SensorData.Scaled.NormalLoad = SensorData.Raw.Analog.NormalLoad = scratch.scratchData.data.ZLoad[i];
                    SensorData.Scaled.TangentionalLoad = SensorData.Raw.Analog.TangentionalLoad = scratch.scratchData.data.XLoad[i];
                    SensorData.Scaled.Depth = SensorData.Raw.Analog.Depth = scratch.scratchData.data.ZPos[i];
                    SensorData.Scaled.LateralPosition = SensorData.Raw.Analog.LateralPosition = scratch.scratchData.data.XPos[i];
                    data.Add(SensorData);
                }

                ScratchLegacy ScratchData = new ScratchLegacy()
                {
                    Data = data,
                    Parameters = new TestParameters(),
                };

                ScratchData.Parameters.CaptureRateHz = scratch.scratchData.rate;
                ScratchData.Parameters.Comments = "";
                // This is the time of conversion, not the time the scratch was captured.
                ScratchData.Parameters.Date = DateTime.Now;
                ScratchData.Parameters.Name = scratch.scratchName;
                ScratchData.ScratchFound = true;
                ScratchData.Parameters.VelocityMmPerS = scratch.scratchData.velocity;
                // Both the stylus radius and the mark's nominal width are taken from tipWidth.
                ScratchData.Parameters.Stylus = new Styli()
                {
                    Dimensions = new Dictionary<string, double>()
                    {
                        { "radius", scratch.scratchData.tipWidth }
                    }
                };
                ScratchData.Parameters.Mark = new MarkGeometry()
                {
                    LengthMm = scratch.scratchData.lengthmm,
                    NominalWidth = scratch.scratchData.tipWidth,
                    SourceImageDpmm = DataFile.DpiMm300
                };
                // Tare gets empty sensor sets so later code reading Tare members finds objects
                // rather than unset sets.
                ScratchData.Tare = new SensorSet();
                ScratchData.Tare.Scaled = new AnalogSensorSet();
                ScratchData.Tare.Raw = new RawSensors();
                ScratchData.Tare.Tared = new AnalogSensorSet();
                // This must run after Data is set and before the loop below. The loop measures
                // every lateral position from this start sample, and the cast drops any fraction.
                ScratchData.Parameters.StartDataPoint = (int)ScratchData.CalculateScratchStart();

                for (int i = 0; i < data.Count; i++)
                {
                    // Position is zero at the start sample and negative for samples recorded
                    // before it. It grows by VelocityMmPerS divided by CaptureRateHz per sample.
                    data[i].Raw.Virtual.LateralPositionMm = ((i - ScratchData.Parameters.StartDataPoint) / ScratchData.Parameters.CaptureRateHz) * ScratchData.Parameters.VelocityMmPerS;
                }

                ScratchData.RawScannedRegion = scratch.preProcessedScratchRegion;
                ScratchData.AnalyzedRegion = scratch.processedImage;
                ScratchData.NormalLoadAtVisibility = scratch.MeanNormalLoadAtStart;

                // The key comes from scratchName, so two scratches with the same name cannot both
                // be stored.
                scratches.Add(scratch.scratchName, ScratchData);
            }

            return scratches;
        }
    }
}
