/*
 * Finds the integer offset of image B against image A at which their edge maps correlate best.
 * Both bitmaps go through DetectionContours into byte matrices, CalculsMatriciels supplies their
 * stats, means and norms, and each offset in a bounded window is scored, keeping the highest. The
 * faster variant scores only the cells of A above Valeur75, found by GenererListTriBytes, while
 * the plain variant sums over the whole overlap. Once per value of the first offset, an optional
 * ProgressBar is updated through the WPF dispatcher.
 */
using WeldaTix.Model;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Fusion
{
    class ImagesIntercorrelation
    {
        /// <summary>
        /// Collects every cell strictly above statsMatrice.Valeur75 with X as the first index and Y
        /// as the second, in row order, then copies the list into an array; if no cell passes, the
        /// array is empty and every later score is 0.
        /// </summary>
        public static PositionMatrice[] GenererListTriBytes(ref byte[,] matrice, StatsMatrice<double> statsMatrice)
        {
            List<PositionMatrice> listePositions = new List<PositionMatrice>();
            for (int i = 0; i < matrice.GetLength(0); i++)
            {
                for (int j = 0; j < matrice.GetLength(1); j++)
                {
                    if (matrice[i, j] > statsMatrice.Valeur75)
                    {
                        listePositions.Add(new PositionMatrice() { Value = matrice[i, j], X = i, Y = j });
                    }
                }
            }

            PositionMatrice[] tabPositions = new PositionMatrice[listePositions.Count];
            int k = 0;
            foreach (var item in listePositions)
            {
                tabPositions[k] = item;
                k++;
            }
            return tabPositions;
        }

        /// <summary>
        /// Runs the same window search as IntercorrelationMaxBorned2Images, but scores each offset
        /// with IntercorrelationMatriceListTriBytes over the filtered cells of A, so the cost of
        /// one offset grows with the number of kept cells rather than with the overlap area.
        /// </summary>
        public static PointInt IntercorrelationMaxBorned2ImagesAcceleree
            (BitmapSource imageA, BitmapSource imageB, int deplacementMaxX, int deplacementMaxY, ProgressBar progressBar = null)
        {
            byte[,] matriceA = DetectionContours.DetectionContoursBytesArray(imageA);
            byte[,] matriceB = DetectionContours.DetectionContoursBytesArray(imageB);

            // One slot per searched offset: with A 100 cells on the first axis, B 80 and
            // deplacementMaxX 5, the size is 20 + 10 = 30, matching i from -5 to 24 shifted by +5.
            double[,] matriceEspace = new double[(matriceA.GetLength(0) - matriceB.GetLength(0)) + 2 * deplacementMaxX, (matriceA.GetLength(1) - matriceB.GetLength(1)) + 2 * deplacementMaxY];

            StatsMatrice<double> statsA = CalculsMatriciels.CalculerStatsMatrice(ref matriceA);
            StatsMatrice<double> statsB = CalculsMatriciels.CalculerStatsMatrice(ref matriceB);

            double normeA = CalculsMatriciels.NormeMatricielle(ref matriceA, statsA.Moyenne), normeB = CalculsMatriciels.NormeMatricielle(ref matriceB, statsB.Moyenne);

            PositionMatrice[] matriceTri = GenererListTriBytes(ref matriceA, statsA);

            PointInt position = new PointInt(0, 0);
            PointInt positionMax = new PointInt(0, 0);
            // The best score starts at 0 and must be strictly exceeded, so if no offset scores
            // above zero the result stays (0, 0).
            double maxValue = 0;
            for (int i = -deplacementMaxX; i < matriceA.GetLength(0) - matriceB.GetLength(0) + deplacementMaxX; i++)
            {
                position.X = i;
                for (int j = -deplacementMaxY; j < matriceA.GetLength(1) - matriceB.GetLength(1) + deplacementMaxY; j++)
                {
                    position.Y = j;
                    double valeurInter = IntercorrelationMatriceListTriBytes(ref matriceTri, ref matriceB, position, statsA.Moyenne, statsB.Moyenne);
                    if (maxValue < valeurInter)
                    {
                        maxValue = valeurInter;
                        positionMax.X = i;
                        positionMax.Y = j;
                    }
                    // Divides the raw score by the product of the centred norms to give a
                    // normalised coefficient for this offset, indexed so the most negative offset
                    // lands at 0.
                    matriceEspace[i + deplacementMaxX, j + deplacementMaxY] = valeurInter / (normeA * normeB);
                }
                if (progressBar != null)
                {
                    // Progress is (i + deplacementMaxX) over twice deplacementMaxX, as a
                    // percentage: with deplacementMaxX 10 and i = 0 it gives 50.
                    int progression = (int)Math.Truncate(((double)(i + deplacementMaxX) / (double)(deplacementMaxX * 2)) * 100);
                    // Dispatcher.Invoke runs the update on the UI thread and waits for it; without
                    // a running WPF application, the worker thread aborts itself instead.
                    if (System.Windows.Application.Current != null)
                        System.Windows.Application.Current.Dispatcher.Invoke(() => { progressBar.Value = progression; });
                    else
                        Thread.CurrentThread.Abort();
                }
            }
            return positionMax;
        }

        /// <summary>
        /// Sums centred products for the listed cells of A, reading B at (X - positionB.X, Y -
        /// positionB.Y) and skipping cells that fall outside B: cell (10, 4) with positionB (3, -2)
        /// reads B[7, 6].
        /// </summary>
        public static double IntercorrelationMatriceListTriBytes
            (ref PositionMatrice[] listePositionsMatriceA, ref byte[,] matriceB, PointInt positionB, double moyenneA, double moyenneB)
        {
            double valeur = 0;
            foreach (PositionMatrice coord in listePositionsMatriceA)
            {
                if (coord.X - positionB.X >= 0 && coord.Y - positionB.Y >= 0 && coord.X - positionB.X < matriceB.GetLength(0) && coord.Y - positionB.Y < matriceB.GetLength(1))
                {
                    valeur += (coord.Value - moyenneA) * (matriceB[coord.X - positionB.X, coord.Y - positionB.Y] - moyenneB);
                }
            }
            return valeur;
        }
        /// <summary>
        /// Sums centred products over the overlap of A and B when B's origin is placed at positionB
        /// in A: with A 100 wide, B 80 and positionB.X = -5, i runs from 0 to 74.
        /// </summary>
        public static double Intercorrelation2Matrices(ref byte[,] matriceA, ref byte[,] matriceB, PointInt positionB, double moyenneA, double moyenneB)
        {
            double valeur = 0;
            for (int i = Math.Max(0, positionB.X); i < Math.Min(matriceA.GetLength(0), positionB.X + matriceB.GetLength(0)); i++)
            {
                for (int j = Math.Max(0, positionB.Y); j < Math.Min(matriceA.GetLength(1), positionB.Y + matriceB.GetLength(1)); j++)
                {
                    valeur += (matriceA[i, j] - moyenneA) * (matriceB[i - positionB.X, j - positionB.Y] - moyenneB);
                }
            }
            return valeur;
        }

        /// <summary>
        /// Uses the pixel width and height of B minus one as the bounds, so the window also covers
        /// offsets where B only partly overlaps A.
        /// </summary>
        public static PointInt IntercorrelationMax2Images(BitmapSource imageA, BitmapSource imageB)
        {
            return IntercorrelationMaxBorned2Images(imageA, imageB, imageB.PixelWidth - 1, imageB.PixelHeight - 1);
        }

        /// <summary>
        /// Brute-force search that scores every offset in the window with Intercorrelation2Matrices
        /// and returns the first offset reaching the highest raw score.
        /// </summary>
        public static PointInt IntercorrelationMaxBorned2Images
            (BitmapSource imageA, BitmapSource imageB, int deplacementMaxX, int deplacementMaxY, ProgressBar progressBar = null)
        {
            byte[,] matriceA = DetectionContours.DetectionContoursBytesArray(imageA);
            byte[,] matriceB = DetectionContours.DetectionContoursBytesArray(imageB);

            double[,] matriceEspace = new double[(matriceA.GetLength(0) - matriceB.GetLength(0)) + 2 * deplacementMaxX, (matriceA.GetLength(1) - matriceB.GetLength(1)) + 2 * deplacementMaxY];

            StatsMatrice<double> statsA = CalculsMatriciels.CalculerStatsMatrice(ref matriceA);
            StatsMatrice<double> statsB = CalculsMatriciels.CalculerStatsMatrice(ref matriceB);

            double normeA = CalculsMatriciels.NormeMatricielle(ref matriceA, statsA.Moyenne), normeB = CalculsMatriciels.NormeMatricielle(ref matriceB, statsB.Moyenne);

            PointInt position = new PointInt(0, 0);
            PointInt positionMax = new PointInt(0, 0);
            double maxValue = 0;
            for (int i = -deplacementMaxX; i < matriceA.GetLength(0) - matriceB.GetLength(0) + deplacementMaxX; i++)
            {
                position.X = i;
                for (int j = -deplacementMaxY; j < matriceA.GetLength(1) - matriceB.GetLength(1) + deplacementMaxY; j++)
                {
                    position.Y = j;
                    double valeurInter = Intercorrelation2Matrices(ref matriceA, ref matriceB, position, statsA.Moyenne, statsB.Moyenne);
                    if (maxValue < valeurInter)
                    {
                        maxValue = valeurInter;
                        positionMax.X = i;
                        positionMax.Y = j;
                    }
                    matriceEspace[i + deplacementMaxX, j + deplacementMaxY] = valeurInter / (normeA * normeB);
                }
                if (progressBar != null)
                {
                    int progression = (int)Math.Truncate(((double)(i + deplacementMaxX) / (double)(deplacementMaxX * 2)) * 100);
                    if (System.Windows.Application.Current != null)
                        System.Windows.Application.Current.Dispatcher.Invoke(() => { progressBar.Value = progression; });
                    else
                        Thread.CurrentThread.Abort();
                }
            }
            return positionMax;
        }

        /// <summary>
        /// Averages all cells as doubles; an empty matrix divides 0 by 0 and yields NaN.
        /// </summary>
        public static double MoyenneMatricielle(ref byte[,] matrice)
        {
            double somme = 0;
            for (int i = 0; i < matrice.GetLength(0); i++)
            {
                for (int j = 0; j < matrice.GetLength(1); j++)
                {
                    somme += matrice[i, j];
                }
            }
            return (somme /= matrice.Length);
        }
    }
}
