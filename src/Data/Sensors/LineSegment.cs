using System;

namespace CyvaRex.Data.Sensors
{
    /// <summary>
    /// Straight line through (X1, Y1) and (X2, Y2) of a Scale, with the value on X and the
    /// normalized voltage on Y.
    /// </summary>
    [Serializable]
    public class LineSegment
    {
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;

        public LineSegment(double x1, double y1, double x2, double y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        /// <summary>
        /// Slope of the line, normalized voltage per value.
        /// </summary>
        public double m { get { return (Y2 - Y1) / (X2 - X1); } }

        /// <summary>
        /// The value at which the line reaches the normalized voltage y.
        /// </summary>
        public double FindX(double y)
        {
            return X1 + (y - Y1) * (X2 - X1) / (Y2 - Y1);
        }

        /// <summary>
        /// True when y lies between Y1 and Y2, ends included.
        /// </summary>
        public bool Bounds(double y)
        {
            return y >= Math.Min(Y1, Y2) && y <= Math.Max(Y1, Y2);
        }

        /// <summary>
        /// The piece of the same line from the end nearer y to the point at y. The point at y comes
        /// first when it lies below that end, and last otherwise.
        /// </summary>
        public LineSegment Extend(double y)
        {
            bool firstNearer = Math.Abs(y - Y1) <= Math.Abs(y - Y2);
            double x = firstNearer ? X1 : X2;
            double yEnd = firstNearer ? Y1 : Y2;
            if (y < yEnd)
                return new LineSegment(FindX(y), y, x, yEnd);
            return new LineSegment(x, yEnd, FindX(y), y);
        }
    }
}
