/*
 * Computes statistics over 2D byte matrices and exports a double matrix to CSV. Each method walks
 * every cell by first index, then second index, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Fusion
{
    internal class CalculsMatriciels
    {
        #region CAlculs de matrices communs

        /// <summary>
        /// Takes the square root of the summed squared deviations of every cell from the supplied
        /// mean; e.g. cells 1 and 3 with mean 2 give sqrt(1+1) ≈ 1.414.
        /// </summary>
        public static double NormeMatricielle(ref Byte[,] matrice, double moyenne)
        {
            var norme = 0.0D;

            for (var i = 0; i < matrice.GetLength(0); i++)
                for (var j = 0; j < matrice.GetLength(1); j++)
                {
                    norme += (matrice[i, j] - moyenne)*(matrice[i, j] - moyenne);
                }

            return Math.Sqrt(norme);
        }

        public static StatsMatrice<double> CalculerStatsMatrice(ref Byte[,] matrice)
        {
            var max = Double.MinValue;
            var min = Double.MaxValue;
            var valeurs = 0.0D;
            var listeValeurs = new List<double>();

            for (var i = 0; i < matrice.GetLength(0); i++)
                for (var j = 0; j < matrice.GetLength(1); j++)
                {
                    valeurs += matrice[i, j];

                    if (min > matrice[i, j])
                    {
                        min = matrice[i, j];
                    }

                    if (max < matrice[i, j])
                    {
                        max = matrice[i, j];
                    }

                    listeValeurs.Add(matrice[i, j]);
                }

            // Dividing by Length, the total cell count, gives the mean. For an empty matrix this
            // is 0/0 = NaN, and the 75% lookup below throws.
            valeurs /= matrice.Length;

            // After sorting, the 75th-percentile value is read at index floor(Count*0.75); with 4
            // cells that is index 3, the largest value.
            listeValeurs.Sort();

            return new StatsMatrice<double>
            {
                Moyenne = valeurs,
                Maximal = max,
                Minimal = min,
                Valeur75 = listeValeurs[(int) (listeValeurs.Count*0.75)]
            };
        }

        /// <summary>
        /// Writes matrice_save.csv in the current working directory, overwriting any existing file.
        /// Each first-index row becomes one line, and every value is followed by a semicolon, the
        /// last one included. Numbers are formatted with the current culture.
        /// </summary>
        public static void ExporterMatriceCSV(ref Double[,] matrice)
        {
            var currentValues = "";
            using (var sr = new StreamWriter("matrice_save.csv"))
            {
                for (var x = 0; x < matrice.GetLength(0); x++)
                {
                    currentValues = "";
                    for (var y = 0; y < matrice.GetLength(1); y++)
                    {
                        currentValues += matrice[x, y].ToString() + ";";
                    }

                    sr.WriteLine(currentValues);
                }
            }
        }
        #endregion
    }
}
