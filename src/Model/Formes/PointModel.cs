/*
 * Measures a single pixel: the stored point is truncated to integer coordinates, and its
 * temperature becomes the min, max and mean at once.
 */
using WeldaTix.Model.Images;
using WeldaTix.Model.Streaming;
using WeldaTix.Model.Video;
using System;
using System.Windows;

namespace WeldaTix.Model.Formes
{
    [Serializable]
    internal class PointModel : FormeModel
    {
        private static int nbPoints = 0;

        private Point point;

        public Point Point
        {
            get { return this.point; }
            set { this.point = value; }
        }
        public static int NbPoints
        {
            get { return nbPoints; }
            set { nbPoints = value; }
        }

        public PointModel()
        {
        }

        public override void CalculPoints()
        {
            this.ListePoint.Clear();

            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;

            // One pixel needs no division; for example, (12.7, 3.2) reads pixel (12,3), and an
            // off-grid point leaves the mean at 0 with min and max at their start values.
            this.tempMoy = this.AjouterPoint(new PointInt((int)this.point.X, (int)this.point.Y));
        }
    }
}
