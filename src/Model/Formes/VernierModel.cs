/*
 * Holds one percentage, set through the constructor or the Pourcentage property.
 */
using WeldaTix.Model.Streaming;
using WeldaTix.Model.Video;
using System;

namespace WeldaTix.Model.Formes
{
    [Serializable]
    internal class VernierModel
    {
        private double pourcentage;
        public double Pourcentage { get => pourcentage; set => pourcentage = value; }
        public VernierModel(double pourcentage)
        {
            Pourcentage = pourcentage;
        }
    }
}
