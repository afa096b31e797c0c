/*
 * Holds a set of descriptive fields: the date and camera name are fixed by the constructor, while
 * the other four text fields stay editable through setters.
 */
using System;

namespace WeldaTix.Model.Images
{
    [Serializable]
    class InformationsCampagne
    {
        string lieux;
        DateTime date;
        string operateur;
        string observations;
        string camera;
        string equipement;
        public string Lieux { get => lieux; set => lieux = value; }
        public DateTime Date { get => date; }
        public string Observations { get => observations; set => observations = value; }
        public string Operateur { get => operateur; set => operateur = value; }
        public string Camera { get => camera; }
        public string Equipement { get => equipement; set => equipement = value; }

        /// <summary>
        /// Lieux, Operateur, Observations and Equipement stay null until their setters are called.
        /// </summary>
        public InformationsCampagne(DateTime chunkDate,string nomCamera)
        {
            this.date = chunkDate;
            this.camera = nomCamera;
        }
    }
}
