/*
 * Rasterises a closed polygon, given as an ordered vertex list, into the pixels it covers and sums
 * their temperatures through AjouterPoint. Edge i runs from the previous vertex (the last one for
 * vertex 0) to vertex i. When no edge is horizontal or vertical after truncation, a scanline fill
 * finds each row's edge crossings from slope-intercept forms. Otherwise, every bounding-box pixel
 * goes through an even-odd ray test. The mean is the sum divided by the final pixel count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WeldaTix.Model.Images;
using WeldaTix.Model.Video;
using WeldaTix.Model.Streaming;

namespace WeldaTix.Model.Formes
{
    [Serializable]
    internal class PolygoneModel : FormeModel
    {
        private static int nbPolygones = 0;

        private ObservableCollection<Point> polygonePoints = new ObservableCollection<Point>();

        public ObservableCollection<Point> PolygonePoints
        {
            get { return this.polygonePoints; }
        }
        public static int NbPolygones
        {
            get { return nbPolygones; }
            set { nbPolygones = value; }
        }

        public PolygoneModel()
        {
        }

        override public void CalculPoints()
        {
            // Copy of the vertices; reading tPoints[0] below requires at least one vertex.
            PointCollection tPoints = new PointCollection(this.polygonePoints);

            this.ListePoint.Clear();

            int maxX = (int)tPoints[0].X;
            int minX = (int)tPoints[0].X;
            int maxY = (int)tPoints[0].Y;
            int minY = (int)tPoints[0].Y;

            Point pA = new Point();
            Point pB = new Point();

            // Per edge: [0] slope a and [1] intercept b of y = a·x + b, [2] lower Y and [3] higher
            // Y. For example, edge (2,1)–(6,9) gives a 2, b −3 and Y range 1..9, and at y 5 its
            // crossing is x = (5+3)/2 = 4.
            double[,] pForm = new double[tPoints.Count, 4];
            bool ligneHoriz = false;
            // Starts at the last vertex so that edge 0 closes the polygon from the last vertex
            // back to the first.
            int lastIndex = tPoints.Count - 1;

            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;
            this.tempMoy = 0;

            //On traite les lignes du polygone indépendamment
            for (int i = 0; i < tPoints.Count; i++)
            {
                //Prend les coordonées des deux points delimitant la ligne
                pA = tPoints[lastIndex].X < tPoints[i].X ? new Point((int)tPoints[lastIndex].X, (int)tPoints[lastIndex].Y) : new Point((int)tPoints[i].X, (int)tPoints[i].Y);
                // pA is the endpoint with the smaller X (the current vertex when X is equal) and
                // pB the other, both truncated to integers.
                pB = tPoints[lastIndex].X < tPoints[i].X ? new Point((int)tPoints[i].X, (int)tPoints[i].Y) : new Point((int)tPoints[lastIndex].X, (int)tPoints[lastIndex].Y);

                //Traite les lignes horizontales
                if ((int)pB.X == (int)pA.X || (int)pB.Y == (int)pA.Y)
                {
                    // Equal X would make the slope divide by zero, and equal Y gives a = 0, which
                    // breaks x = (y − b)/a; either case switches to the ray test, and such edges
                    // keep zeros in pForm.
                    ligneHoriz = true;
                }
                else
                {
                    pForm[i, 0] = (pB.Y - pA.Y) / (pB.X - pA.X);
                    pForm[i, 1] = pA.Y - pForm[i, 0] * pA.X;
                    pForm[i, 2] = Math.Min(pA.Y, pB.Y);
                    pForm[i, 3] = Math.Max(pA.Y, pB.Y);
                }

                minX = Math.Min(minX, (int)tPoints[i].X);
                maxX = Math.Max(maxX, (int)tPoints[i].X);
                minY = Math.Min(minY, (int)tPoints[i].Y);
                maxY = Math.Max(maxY, (int)tPoints[i].Y);

                lastIndex = i;
            }

            //Si le polygone n'a pas de lignes horizontale on peut faire un scan vertical
            if (!ligneHoriz)
            {
                List<List<int>> tListesIntersections = new List<List<int>>();
                //La liste temporaire pour chaque scan
                List<int> tTempList = new List<int>();
                // x positions already handled on this row, so a vertex shared by two edges is
                // added only once; the ±1 tolerance absorbs truncation differences between the two
                // edges' computed x.
                List<int> tPointsIgnorer = new List<int>();
                int tempPos = 0;

                //Scan
                for (int y = minY; y <= maxY; y++)
                {
                    //Ajoute les points d'intersections de la ligne de scan avec chaque ligne du polygone
                    for (int i = 0; i < tPoints.Count; i++)
                    {
                        if (y == pForm[i, 2])
                        {
                            tempPos = (int)((y - pForm[i, 1]) / pForm[i, 0]);
                            // Edge 0 is always checked first on a row, while tPointsIgnorer is
                            // still empty, so it skips that check; its neighbours are the last
                            // edge and edge 1.
                            if (i == 0)
                            {
                                // If a neighbour has its higher Y here, the boundary continues on
                                // both sides and the row crosses it once; if both edges go
                                // downward, the vertex is a top extremum and is added alone so
                                // that it does not upset the pairing.
                                if (y == pForm[tPoints.Count - 1, 3] || y == pForm[i + 1, 3])
                                    tTempList.Add(tempPos);
                                else
                                    this.tempMoy += this.AjouterPoint(new PointInt(tempPos, y));
                            }
                            else if (i == tPoints.Count - 1)
                            {
                                if (!tPointsIgnorer.Contains(tempPos) && !tPointsIgnorer.Contains(tempPos + 1) && !tPointsIgnorer.Contains(tempPos - 1))
                                {
                                    if (y == pForm[i - 1, 3] || y == pForm[0, 3])
                                        tTempList.Add(tempPos);
                                    else
                                        this.tempMoy += this.AjouterPoint(new PointInt(tempPos, y));
                                }
                            }
                            else
                            {
                                if (!tPointsIgnorer.Contains(tempPos) && !tPointsIgnorer.Contains(tempPos + 1) && !tPointsIgnorer.Contains(tempPos - 1))
                                {
                                    if (y == pForm[i - 1, 3] || y == pForm[i + 1, 3])
                                        tTempList.Add(tempPos);
                                    else
                                        this.tempMoy += this.AjouterPoint(new PointInt(tempPos, y));
                                }
                            }
                            // Recorded whether the vertex was queued, added directly or skipped,
                            // so the other edge at this vertex sees it.
                            tPointsIgnorer.Add(tempPos);
                        }
                        else if (y == pForm[i, 3])
                        {
                            // Mirror case for the edge's lower end: a neighbour with its lower Y
                            // here makes a single crossing, and otherwise it is a bottom extremum
                            // added as one pixel.
                            tempPos = (int)((y - pForm[i, 1]) / pForm[i, 0]);
                            if (i == 0)
                            {
                                if (y == pForm[tPoints.Count - 1, 2] || y == pForm[i + 1, 2])
                                    tTempList.Add(tempPos);
                                else
                                    this.tempMoy += this.AjouterPoint(new PointInt(tempPos, y));
                            }
                            else if (i == tPoints.Count - 1)
                            {
                                if (!tPointsIgnorer.Contains(tempPos) && !tPointsIgnorer.Contains(tempPos + 1) && !tPointsIgnorer.Contains(tempPos - 1))
                                {
                                    if (y == pForm[i - 1, 2] || y == pForm[0, 2])
                                        tTempList.Add(tempPos);
                                    else
                                        this.tempMoy += this.AjouterPoint(new PointInt(tempPos, y));
                                }
                            }
                            else
                            {
                                if (!tPointsIgnorer.Contains(tempPos) && !tPointsIgnorer.Contains(tempPos + 1) && !tPointsIgnorer.Contains(tempPos - 1))
                                {
                                    if (y == pForm[i - 1, 2] || y == pForm[i + 1, 2])
                                        tTempList.Add(tempPos);
                                    else
                                        this.tempMoy += this.AjouterPoint(new PointInt(tempPos, y));
                                }
                            }
                            tPointsIgnorer.Add(tempPos);
                        }
                        else if (y > pForm[i, 2] && y < pForm[i, 3])
                        {
                            tTempList.Add((int)((y - pForm[i, 1]) / pForm[i, 0]));
                        }
                    }

                    //Ordonne les points et les ajoutes
                    tTempList.Sort();
                    // Rows are visited in increasing y, so this index equals the current count and
                    // the insert appends.
                    tListesIntersections.Insert(y - minY, tTempList);
                    tPointsIgnorer.Clear();
                    tTempList = new List<int>();
                }

                //Remplie le polygone
                for (int i = 0; i < Math.Max(0, maxY - minY); i++)
                {
                    // A lone crossing becomes one pixel, and an even count fills each pair
                    // inclusively; sorted [3, 8, 12, 15] fills x 3..8 and 12..15. Odd counts above
                    // one add nothing on that row.
                    if (tListesIntersections[i].Count == 1)
                    {
                        this.tempMoy += this.AjouterPoint(new PointInt(tListesIntersections[i][0], i + minY));
                    }
                    else if (tListesIntersections[i].Count % 2 == 0)
                    {
                        for (int j = 0; j < tListesIntersections[i].Count; j += 2)
                        {
                            for (int k = tListesIntersections[i][j]; k <= tListesIntersections[i][j + 1]; k++)
                            {
                                this.tempMoy += this.AjouterPoint(new PointInt(k, i + minY));
                            }
                        }
                    }
                }
            }
            else
            {
                // The edge loop starts with the closing edge from the last vertex to vertex 0, and
                // lastIndex2 then trails k by one vertex.
                int lastIndex2 = tPoints.Count - 1;

                bool isIn = false;
                for (int i = minX; i <= maxX; i++)
                {
                    for (int j = minY; j <= maxY; j++)
                    {
                        for (int k = 0; k < tPoints.Count; k++)
                        {
                            if (i == tPoints[k].X && j == tPoints[k].Y)
                            {
                                isIn = true;
                                break;
                            }

                            // A vertical edge in this column spanning the row marks the pixel
                            // inside; the crossing test below never flips for such pixels, since
                            // it needs the edge's x strictly left of i.
                            if ((tPoints[k].Y < j && tPoints[lastIndex2].Y >= j
                                || tPoints[lastIndex2].Y < j && tPoints[k].Y >= j)
                                && (tPoints[k].X == i && tPoints[lastIndex2].X == i))
                            {
                                isIn = true;
                                break;
                            }

                            // Even-odd rule: the edge spans the row (one end's Y below j, the
                            // other's at least j) and its x on this row lies left of the pixel, so
                            // each such crossing flips isIn. Horizontal edges never span the row,
                            // and the span test keeps the denominator non-zero. For the square
                            // (0,0),(4,0),(4,4),(0,4), pixel (2,2) is flipped once, by the left
                            // edge, and is inside.
                            if ((tPoints[k].Y < j && tPoints[lastIndex2].Y >= j
                                || tPoints[lastIndex2].Y < j && tPoints[k].Y >= j)
                                && (tPoints[k].X <= i
                                || tPoints[lastIndex2].X <= i)
                                && (tPoints[k].X + (j - tPoints[k].Y)
                                / (tPoints[lastIndex2].Y - tPoints[k].Y)
                                * (tPoints[lastIndex2].X - tPoints[k].X) < i))
                            {
                                isIn = !isIn;
                            }

                            lastIndex2 = k;
                        }
                        if (isIn)
                        {
                            this.tempMoy += this.AjouterPoint(new PointInt(i, j));

                            isIn = false;
                            // A break leaves lastIndex2 mid-polygon, so it is reset for the next
                            // pixel; a full edge loop already ends with it at the last index and
                            // isIn false.
                            lastIndex2 = this.polygonePoints.Count - 1;
                        }
                    }
                }
            }

            // Count 0 (nothing covered or everything off the grid) makes this 0/0, giving NaN.
            this.tempMoy /= this.ListePoint.Count;
        }
    }
}
