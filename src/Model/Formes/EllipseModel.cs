/*
 * Turns an ellipse, given by its top-left corner, width and height, into the integer pixels inside
 * it. It computes their min, max and mean temperature through the base class's AjouterPoint.
 */
using System;
using System.Windows;

namespace WeldaTix.Model.Formes
{
    [Serializable]
    internal class EllipseModel : FormeModel
    {
        private static int nbEllipses = 0;

        private double ellipseWidth;
        private double ellipseHeight;

        private Point ellipsePointTopLeft;

        public double EllipseWidth
        {
            get { return this.ellipseWidth; }
            set { this.ellipseWidth = value; }
        }
        public double EllipseHeight
        {
            get { return this.ellipseHeight; }
            set { this.ellipseHeight = value; }
        }
        public Point EllipsePointTopLeft
        {
            get { return this.ellipsePointTopLeft; }

            set
            {
                this.ellipsePointTopLeft = value;
            }
        }
        public static int NbEllipses
        {
            get { return nbEllipses; }
            set { nbEllipses = value; }
        }

        public EllipseModel()
        {
        }
         public override void CalculPoints()
        {
            this.ListePoint.Clear();

            double pX = this.ellipsePointTopLeft.X;
            double pY = this.ellipsePointTopLeft.Y;
            double height = this.ellipseHeight;
            double width = this.ellipseWidth;
            // Centre and squared semi-axes of the ellipse equation; for top-left (10,20), width 8
            // and height 4 they give cX 14, cY 22, a2 16 and b2 4.
            double cX = pX + width / 2d;
            double cY = pY + height / 2d;
            double a2 = width / 2d * (width / 2d);
            double b2 = height / 2d * (height / 2d);

            int cptX = (int)pX; 
            int cptY = (int)pY;
            if(pX < 0)
                cptX = 0;
            if (pY < 0)
                cptY = 0;

            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;
            this.tempMoy = 0;

            for (int x = cptX; x < cptX + width; x++)
            {
                for (int y = cptY; y < cptY + height; y++)
                {
                    // A pixel is kept when (x−cX)²/a2 + (y−cY)²/b2 ≤ 1; with the numbers above,
                    // (10,22) gives exactly 1 and is kept, while (10,20) gives 2 and is not.
                    if (Math.Pow(x - cX, 2) / a2 + Math.Pow(y - cY, 2) / b2 <= 1)
                    {
                        this.tempMoy += this.AjouterPoint(new PointInt(x, y));
                    }
                }
            }

            // Off-grid or already listed pixels add 0 and are not counted; if no pixel was kept,
            // Count is 0 and the float division yields NaN.
            this.tempMoy /= ListePoint.Count;
        }
    }
}
