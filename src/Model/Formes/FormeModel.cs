/*
 * Base for every measurement shape: a subclass fills the point list with pixel coordinates through
 * AjouterPoint, and the shape keeps the min, max and mean temperature of those pixels.
 * Temperatures come from a 2D grid indexed [row, column]. The grid is reloaded from the video's
 * current image when a video is attached, from the streaming client's last image in the streaming
 * recompute, or else left as set through TemperaturesActuelles. The Recalculer methods reread the
 * stored points against a newer grid without rasterising the shape again. A point (-1,-1) is kept
 * as a separator, and every statistic skips it.
 */
using WeldaTix.Model.Images;
using WeldaTix.Model.Streaming;
using WeldaTix.Model.Video;
using System;
using System.Collections.Generic;

namespace WeldaTix.Model.Formes
{
    [Serializable]
    internal abstract class FormeModel : IMaterielModel
    {
        // Attribut
        protected ImageIR imageIR;
        protected VideoIR videoIR;
        protected StreamingClient streamingClient;

        /// <summary>
        /// Indexed [y, x]: GetLength(0) is the height and GetLength(1) the width, as the bounds
        /// check in AjouterPoint uses them.
        /// </summary>
        private float[,] temperaturesActuelles;

        /// <summary>
        /// AjouterPoint adds only in-range pixels and (-1,-1) separators, and the Recalculer
        /// methods index the grid with these points without bounds checks, so they rely on that.
        /// </summary>
        protected List<PointInt> listePoint;

        protected int zIndex;
        protected int _positionNom = -1;

        protected GrandeursPhysiques grandeursPhysiquesActuelles;

        protected float tempMin;
        protected float tempMax;
        protected float tempMoy;

        protected string nom;

        /// <summary>
        /// The mean is the only statistic checked by default.
        /// </summary>
        private bool _IsChecked_CheckBoxMoy = true;
        private bool _IsChecked_CheckBoxMax;
        private bool _IsChecked_CheckBoxMin;

        private bool grapheAssocieOuvert = false;

        // Properties
        public ImageIR ImageIR 
        { 
            get { return imageIR; } 
            set { imageIR = value; } 
        }
        public VideoIR VideoIR
        {
            get { return videoIR; }
            set { videoIR = value; }
        }
        public StreamingClient StreamingClient
        {
            get { return streamingClient; }
            set { streamingClient = value; }
        }
        public float[,] TemperaturesActuelles 
        { 
            get { return temperaturesActuelles; } 
            set { temperaturesActuelles = value; } 
        }
        public List<PointInt> ListePoint
        { 
            get { return listePoint; } 
        }

        public int ZIndex 
        { 
            get { return zIndex; } 
            set { zIndex = value; } 
        }
        public GrandeursPhysiques GrandeursPhysiquesActuelles 
        { 
            get { return grandeursPhysiquesActuelles; } 

            set 
            {
                grandeursPhysiquesActuelles = value;
            } 
        }

        public float TempMin 
        { 
            get { return tempMin; } 
        }
        public float TempMax 
        { 
            get { return tempMax; } 
        }
        public float TempMoy 
        { 
            get { return tempMoy; } 
        }

        public string Nom 
        { 
            get { return nom; } 
            set { nom = value; } 
        }
        public int PositionNom
        {
            get { return _positionNom; }
            set { _positionNom = value; }
        }

        public bool GrapheAssocieOuvert 
        { 
            get { return grapheAssocieOuvert; } 
            set { grapheAssocieOuvert = value; } 
        }

        public bool IsChecked_CheckBoxMin
        {
            get { return _IsChecked_CheckBoxMin; }
            set { _IsChecked_CheckBoxMin = value; }
        }
        public bool IsChecked_CheckBoxMoy
        {
            get { return _IsChecked_CheckBoxMoy; }
            set { _IsChecked_CheckBoxMoy = value; }
        }
        public bool IsChecked_CheckBoxMax
        {
            get { return _IsChecked_CheckBoxMax; }
            set { _IsChecked_CheckBoxMax = value; }
        }
        public bool IsChecked_CheckBoxAucun
        {
            // True only when none of the three statistic flags is set.
            get { return !_IsChecked_CheckBoxMin && !_IsChecked_CheckBoxMoy && !_IsChecked_CheckBoxMax; }
        }

        public FormeModel()
        {
            // Created here so ListePoint is non-null before the first CalculPoints call, which
            // starts by clearing it.
            listePoint = new List<PointInt>();

            GrandeursPhysiquesActuelles = new GrandeursPhysiques();
        }

        public abstract void CalculPoints();

        /// <summary>
        /// Reruns the subclass rasterisation, which resets and refills the point list and the
        /// statistics.
        /// </summary>
        public void CalculPointsRecouvert()
        {
            CalculPoints();
        }

        /// <summary>
        /// <para>Ajouter un point a la liste de point et recalcul les temperatures minimales/maximales de la liste si necessaire</para>
        /// <para>Doit être utilisé par les sous-classes pour ajouter les points à la liste</para>
        /// </summary>
        /// <param name="pointInt"></param>
        /// <returns>La temperature du point ajouté</returns>
        public float AjouterPoint(PointInt pointInt)
        {
            // Linear scan, so filling n pixels costs O(n²) comparisons. A repeated real pixel
            // returns 0 without being added, so it counts neither in the caller's sum nor in
            // Count; a repeated (-1,-1) falls through and is appended again.
            foreach (var pos in listePoint)
            {
                if(pos.X == pointInt.X && pos.Y == pointInt.Y)
                {
                    if (pos.X != -1 || pos.Y != -1)
                        return 0;
                }
            }

            // Reloads the grid on every call while a video is attached, so points are read from
            // the video's current frame.
            if(videoIR != null)
            {
                temperaturesActuelles = videoIR.ImagesVideoIR.Donnees;
            }

            // Points with a negative coordinate, (-1,-1) included, short-circuit before GetLength,
            // so separators are handled even with no grid set.
            if (pointInt.X >= 0 &&
                pointInt.Y >= 0 &&
                pointInt.X < temperaturesActuelles.GetLength(1) &&
                pointInt.Y < temperaturesActuelles.GetLength(0))
            {

                // Row first: a point (12,3) reads temperaturesActuelles[3,12].
                float result = temperaturesActuelles[pointInt.Y, pointInt.X];

                tempMax = Math.Max(tempMax, result);
                tempMin = Math.Min(tempMin, result);

                listePoint.Add(pointInt);

                return result;
            }

            // Separators are appended without a temperature: they count in ListePoint.Count but
            // add 0 to the caller's sum.
            if (pointInt.X == -1 && pointInt.Y == -1)
                listePoint.Add(pointInt);

            return 0;
        }

        /// <summary>
        /// Calcul les statistiques de la zone et les stocke
        /// </summary>
        public void RecalculerStat()
        {
            // On an empty list the method returns with these start values (MaxValue, MinValue, 0)
            // left as the statistics.
            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;
            this.tempMoy = 0;

            if (this.listePoint.Count < 1)
            {
                return;
            }

            if (videoIR != null)
            {
                temperaturesActuelles = videoIR.ImagesVideoIR.Donnees;
            }

            PointInt tPoint;
            float temp;
            int nbPointsValides = 0;
            for (int i = 0; i < this.listePoint.Count; i++)
            {
                tPoint = this.listePoint[i];
                if (tPoint.X == -1 && tPoint.Y == -1)
                    continue;

                // No bounds check here: it relies on each stored point having been in range when
                // added and on the current grid being at least that large.
                temp = this.temperaturesActuelles[tPoint.Y, tPoint.X];
                this.tempMoy += temp;
                this.tempMax = Math.Max(this.tempMax, temp);
                this.tempMin = Math.Min(this.tempMin, temp);
                nbPointsValides++;
            }

            // Divides by real pixels only, with separators excluded; a list holding only
            // separators makes this 0/0, giving NaN.
            this.tempMoy /= nbPointsValides;
        }

        /// <summary>
        /// Same body as RecalculerStat; the grid is reloaded from the attached video.
        /// </summary>
        public void RecalculerStatVideo()
        {
            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;
            this.tempMoy = 0;

            if (this.listePoint.Count < 1)
            {
                return;
            }

            if (videoIR != null)
            {
                temperaturesActuelles = videoIR.ImagesVideoIR.Donnees;
            }

            PointInt tPoint;
            float temp;
            int nbPointsValides = 0;
            for (int i = 0; i < this.listePoint.Count; i++)
            {
                tPoint = this.listePoint[i];
                if (tPoint.X == -1 && tPoint.Y == -1)
                    continue;

                temp = this.temperaturesActuelles[tPoint.Y, tPoint.X];
                this.tempMoy += temp;
                this.tempMax = Math.Max(this.tempMax, temp);
                this.tempMin = Math.Min(this.tempMin, temp);
                nbPointsValides++;
            }

            this.tempMoy /= nbPointsValides;
        }

        public void RecalculerStatStreaming()
        {
            this.tempMin = float.MaxValue;
            this.tempMax = float.MinValue;
            this.tempMoy = 0;

            if (this.listePoint.Count < 1)
            {
                return;
            }

            // Differs from RecalculerStat only in the grid source: the streaming client's last
            // image instead of the video.
            if (streamingClient != null)
            {
                temperaturesActuelles = streamingClient.LastImage.Donnees;
            }

            PointInt tPoint;
            float temp;
            int nbPointsValides = 0;
            for (int i = 0; i < this.listePoint.Count; i++)
            {
                tPoint = this.listePoint[i];
                if (tPoint.X == -1 && tPoint.Y == -1)
                    continue;

                temp = this.temperaturesActuelles[tPoint.Y, tPoint.X];
                this.tempMoy += temp;
                this.tempMax = Math.Max(this.tempMax, temp);
                this.tempMin = Math.Min(this.tempMin, temp);
                nbPointsValides++;
            }

            this.tempMoy /= nbPointsValides;
        }
    }
}
