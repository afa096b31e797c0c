using System.Windows;

namespace WeldaTix.Model
{
    /// <summary>
    /// Geometry of the verniers, the markers placed along the segment p1-p2 of a line. Their
    /// position is kept as a fraction 0..1 of the segment.
    /// </summary>
    internal static class Mesures
    {
        /// <summary>
        /// Fraction 0..1 of the segment at which p projects; 0 when p1 and p2 are the same point.
        /// </summary>
        public static double GetPourcentageVernierByPoint(Point p1, Point p2, Point p)
        {
            Vector segment = p2 - p1;
            double longueurCarree = segment.LengthSquared;
            if (longueurCarree == 0)
                return 0;
            double fraction = Vector.Multiply(p - p1, segment) / longueurCarree;
            if (fraction < 0) fraction = 0;
            if (fraction > 1) fraction = 1;
            return fraction;
        }

        /// <summary>
        /// Point at the given fraction of the segment.
        /// </summary>
        public static Point GetVernierPoint(Point p1, Point p2, double fraction)
        {
            return p1 + (p2 - p1) * fraction;
        }

        /// <summary>
        /// Brings p onto the segment: its projection, held between p1 and p2.
        /// </summary>
        public static Point CorrectionVernier(Point p1, Point p2, Point p)
        {
            return GetVernierPoint(p1, p2, GetPourcentageVernierByPoint(p1, p2, p));
        }
    }
}
