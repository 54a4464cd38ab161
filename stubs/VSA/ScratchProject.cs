// Stand-in for the project types of the legacy VSA analysis program, which is outside code that
// no package registry serves. It holds only the members that LegacyVsaToScratchLegacy reads, as
// plain fields, and no logic of the original program.
using System.Collections.Generic;
using System.Drawing;

namespace VSA
{
    /// <summary>
    /// A legacy analysis project: its scratches.
    /// </summary>
    public class ScratchProject
    {
        public List<Scratch> scratches = new List<Scratch>();
    }

    /// <summary>
    /// One scratch of a legacy project, with its recorded data and images.
    /// </summary>
    public class Scratch
    {
        public string scratchName;
        public ScratchData scratchData;
        public Bitmap preProcessedScratchRegion;
        public Bitmap processedImage;
        public double? MeanNormalLoadAtStart;
    }

    /// <summary>
    /// Test settings of a scratch and its recorded series.
    /// </summary>
    public class ScratchData
    {
        public double rate;
        public double velocity;
        public double tipWidth;
        public double lengthmm;
        public ScratchSeries data;
    }

    /// <summary>
    /// The four recorded series of a scratch, one entry per record.
    /// </summary>
    public class ScratchSeries
    {
        public double[] ZLoad;
        public double[] XLoad;
        public double[] ZPos;
        public double[] XPos;
    }
}
