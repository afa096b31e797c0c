/*
 * Rasterises an open polyline into pixels: each consecutive vertex pair becomes a one-pixel-wide
 * segment through CalculPointLigne. A (-1,-1) marker between segments separates them in the point
 * list, and the statistics skip it. The segments' temperature sums build the mean, which divides
 * by real pixels only.
 */
using WeldaTix.Model.Images;
using WeldaTix.Model.Streaming;
using WeldaTix.Model.Video;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace WeldaTix.Model.Formes
{
    [Serializable]
    internal class PolylineModel : FormeModel
    {
        private static int nbPolylignes = 0;

        private ObservableCollection<Point> polylinePoints = new ObservableCollection<Point>();
        private ObservableCollection<VernierModel> verniers = new ObservableCollection<VernierModel>();

        public ObservableCollection<Point> PolylinePoints
        {
            get { return this.polylinePoints; }
        }
        public ObservableCollection<VernierModel> Verniers
        {
            get { return this.verniers; }
            set { this.verniers = value; }
        }
        public static int NbPolylignes
        {
            get { return nbPolylignes; }
            set { nbPolylignes = value; }
        }

        public PolylineModel()
        {
        }

        override public void CalculPoints()
        {
            this.ListePoint.Clear();

            // Only the first segment includes its start pixel, since each later one starts on the
            // previous segment's end pixel.
            bool tFirstLine = true;

            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;
            this.tempMoy = 0;

            int cpt = 0;

            for (int i = 1; i < this.polylinePoints.Count; i++)
            {
                this.tempMoy += this.CalculPointLigne(this.polylinePoints[i - 1], this.polylinePoints[i], tFirstLine);
                // A marker follows every segment but the last, so n vertices give n − 2 markers,
                // counted in cpt.
                if(i != this.polylinePoints.Count - 1)
                {
                    cpt++;
                    this.AjouterPoint(new PointInt(-1, -1));
                }

                tFirstLine = false;
            }

            // Markers are in Count but carry no temperature; segments of 5, 4 and 6 new pixels
            // plus 2 markers give Count 17 and divisor 15. Fewer than two vertices give 0/0, which
            // is NaN.
            this.tempMoy /= (ListePoint.Count - cpt);
        }

        /// <summary>
        /// Adds the pixels from p1 to p2 in walking order and returns the sum of their
        /// temperatures; premiereLigne decides whether p1's own pixel is included.
        /// </summary>
        public float CalculPointLigne(Point p1, Point p2, bool premiereLigne)
        {
            int yIndex;
            bool tP1LowerThanP2 = false;

            Point tP1 = new Point();
            Point tP2 = new Point();

            int tP1X = (int)p1.X;
            int tP1Y = (int)p1.Y;
            int tP2X = (int)p2.X;
            int tP2Y = (int)p2.Y;

            float tempMoy = 0;

            if (tP1X == tP2X) //Si la ligne est parfaitement verticale
            {
                if (tP1Y <= tP2Y)
                {
                    for (int y = (premiereLigne) ? tP1Y : tP1Y + 1; y <= tP2Y; y++)
                    {
                        tempMoy += this.AjouterPoint(new PointInt(tP1X, y));
                    }
                    return tempMoy;
                }
                else
                {
                    for (int y = (premiereLigne) ? tP1Y : tP1Y - 1; y >= tP2Y; y--)
                    {
                        tempMoy += this.AjouterPoint(new PointInt(tP1X, y));
                    }
                    return tempMoy;
                }
            }
            else if (tP1X < tP2X)
            {
                // tP1 and tP2 hold the endpoints sorted by X so the slope is taken left to right;
                // tP1LowerThanP2 records whether p1 was the left end.
                tP1.X = tP1X;
                tP1.Y = tP1Y;
                tP2.X = tP2X;
                tP2.Y = tP2Y;
                tP1LowerThanP2 = true;
            }
            else
            {
                tP1.X = tP2X;
                tP1.Y = tP2Y;
                tP2.X = tP1X;
                tP2.Y = tP1Y;
                tP1LowerThanP2 = false;
            }

            // Point coordinates are doubles, so this is a real-valued slope, and X differs here,
            // so the divisor is non-zero.
            double a = (tP2.Y - tP1.Y) / (tP2.X - tP1.X);
            double b = tP1.Y - a * tP1.X;

            // Loops start from the original p1 coordinates (tP1X, tP1Y, not the sorted tP1) and
            // walk to p2. Steep lines (|a| > 1) step along y and solve for x, with yIndex holding
            // x, while others step along x, so pixels leave no gaps.
            if (tP1LowerThanP2)
            {
                if (a > 1)
                {
                    for (int y = (premiereLigne) ? tP1Y : tP1Y + 1; y <= tP2Y; y++)
                    {
                        // For example, p1 (0,0) and p2 (3,9) give a 3 and b 0; y 4 gives
                        // round(1.33) = 1 and y 5 gives round(1.67) = 2.
                        yIndex = (int)Math.Round((y - b) / a);
                        tempMoy += this.AjouterPoint(new PointInt(yIndex, y));
                    }

                }
                else if (a < -1)
                {
                    for (int y = (premiereLigne) ? tP1Y : tP1Y - 1; y >= tP2Y; y--)
                    {
                        yIndex = (int)Math.Round((y - b) / a);
                        tempMoy += this.AjouterPoint(new PointInt(yIndex, y));
                    }
                }
                else
                {
                    for (int x = (premiereLigne) ? tP1X : tP1X + 1; x <= tP2X; x++)
                    {
                        // Math.Round takes halves to even: for p1 (0,0) and p2 (4,2), a is 0.5, so
                        // x 1 gives y 0 and x 3 gives y 2.
                        yIndex = (int)Math.Round(a * x + b);
                        tempMoy += this.AjouterPoint(new PointInt(x, yIndex));
                    }
                }
            }
            else
            {
                // Here p1 is the right end, so directions flip: with a > 1 y falls from p1 to p2,
                // with a < −1 it rises, and shallow lines walk x downward.
                if (a > 1)
                {
                    for (int y = (premiereLigne) ? tP1Y : tP1Y - 1; y >= tP2Y; y--)
                    {
                        yIndex = (int)Math.Round((y - b) / a);
                        tempMoy += this.AjouterPoint(new PointInt(yIndex, y));
                    }

                }
                else if (a < -1)
                {
                    for (int y = (premiereLigne) ? tP1Y : tP1Y + 1; y <= tP2Y; y++)
                    {
                        yIndex = (int)Math.Round((y - b) / a);
                        tempMoy += this.AjouterPoint(new PointInt(yIndex, y));
                    }
                }
                else
                {
                    for (int x = (premiereLigne) ? tP1X : tP1X - 1; x >= tP2X; x--)
                    {
                        yIndex = (int)Math.Round(a * x + b);
                        tempMoy += this.AjouterPoint(new PointInt(x, yIndex));
                    }
                }
            }
            return tempMoy;
        }
    }
}
