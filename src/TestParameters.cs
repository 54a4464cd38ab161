using System;

namespace CyvaRex
{
    /// <summary>
    /// Settings and results of one mark (scratch test). PointsPerMm and DataPoints are derived
    /// from the capture rate, velocity and mark length.
    /// </summary>
    [Serializable]
    public struct TestParameters
    {
        public string Name;
        public string Comments;
        public DateTime Date;
        public double CaptureRateHz;
        public double VelocityMmPerS;
        public double StartLoadN;
        public double EndLoadN;
        public double LeadInMm;
        public double ReciprocationHz;
        public int Mhc;
        public int Reciprocations;
        public int StartDataPoint;
        public Styli Stylus;
        public MarkGeometry Mark;

        /// <summary>
        /// Records per mm along the mark.
        /// </summary>
        public double PointsPerMm { get { return CaptureRateHz / VelocityMmPerS; } }

        /// <summary>
        /// Records along the mark.
        /// </summary>
        public int DataPoints { get { return (int)(Mark.LengthMm * PointsPerMm); } }
    }

    /// <summary>
    /// Size of a mark and the resolution of the image it was measured on.
    /// </summary>
    [Serializable]
    public struct MarkGeometry
    {
        public double LengthMm;
        public double NominalWidth;
        public double SourceImageDpmm;
    }
}
