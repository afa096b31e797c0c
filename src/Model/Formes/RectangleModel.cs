/*
 * Collects every integer pixel of an axis-aligned rectangle from its top-left corner and size, and
 * computes the min, max and mean temperature through AjouterPoint.
 */
using WeldaTix.Model.Images;
using WeldaTix.Model.Streaming;
using WeldaTix.Model.Video;
using System;
using System.Windows;

namespace WeldaTix.Model.Formes
{
    [Serializable]
    internal class RectangleModel : FormeModel
    {
        private double rectangleWidth;
        private double rectangleHeight;

        private Point rectanglePointTopLeft;

        public double RectangleWidth
        {
            get { return this.rectangleWidth; }
            set { this.rectangleWidth = value; }
        }
        public double RectangleHeight
        {
            get { return this.rectangleHeight; }
            set { this.rectangleHeight = value; }
        }
        public Point RectanglePointTopLeft
        {
            get { return this.rectanglePointTopLeft; }

            set
            {
                this.rectanglePointTopLeft = value;
            }
        }

        public RectangleModel()
        {
        }

        override public void CalculPoints()
        {
            this.ListePoint.Clear();

            // Width and height are truncated; the corner is truncated for the loop start, but the
            // loop limits use the unclamped X and Y.
            int tV = (int)rectangleHeight;
            int tH = (int)rectangleWidth;
            int pX = (int)rectanglePointTopLeft.X;
            int pY = (int)rectanglePointTopLeft.Y;

            // Clamping trims the off-image part rather than shifting it: X −3 with width 10 visits
            // columns 0..6.
            if (pX < 0)
                pX = 0;
            if (pY < 0)
                pY = 0;

            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;
            this.tempMoy = 0;

            // For example, X 2.6 with width 5.9 gives tH 5 and runs while i < 7.6, so columns
            // 2..7.
            for (int i = pX; i < rectanglePointTopLeft.X + tH; i++)
            {
                for (int j = pY; j < rectanglePointTopLeft.Y + tV; j++)
                {
                    this.tempMoy += this.AjouterPoint(new PointInt(i, j));
                }
            }

            // An empty rectangle leaves Count at 0, so this is 0/0, giving NaN.
            this.tempMoy /= ListePoint.Count;
        }
    }
}
