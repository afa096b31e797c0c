/*
 * Holds a report's author and company details as binary-serializable objects. The company logo is
 * a WPF BitmapSource that is kept out of the stream. Serialization callbacks copy it into a
 * System.Drawing Bitmap property before writing and rebuild the BitmapSource from that Bitmap
 * after reading.
 */
using System;

using System.Windows.Media.Imaging;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Ink;
using System.Drawing.Imaging;
using System.Windows;
using WeldaTix.ViewModel;


namespace WeldaTix.Model.Rapport
{
    [Serializable()]
    class AuteurModel
    {
        private string nomAuteur;
        public string NomAuteur { get => nomAuteur; set => nomAuteur = value; }

        private string mail;
        public string Mail { get => mail; set => mail = value; }

        private string tel;
        public string Tel { get => tel; set => tel = value; }
    }

    [Serializable()]
    class SocieteModel
    {

        private string nomSociete;
        private string tel;
        private string adresse;
                       
        /// <summary>
        /// Excluded from serialization; each new instance starts with an icon loaded from the
        /// application's pack resources.
        /// </summary>
        [NonSerialized]
        private BitmapSource logoSociete = new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/1460_PaintPalette_256x256.png"));

        private Bitmap SERIALIZ_logoSociete { get; set; }

        public string NomSociete { get => nomSociete; set => nomSociete = value; }
        public string Tel { get => tel; set => tel = value; }
        public string Adresse { get => adresse; set => adresse = value; }
        public BitmapSource LogoSociete { get => logoSociete; set => logoSociete = value; }

        [System.Runtime.Serialization.OnSerializing]
        void PreSerialisation(System.Runtime.Serialization.StreamingContext context)
        {
            SERIALIZ_logoSociete = Serialization.BitmapFromSource(LogoSociete);
        }

        [System.Runtime.Serialization.OnDeserialized]
        void PostDeSerialisation(System.Runtime.Serialization.StreamingContext context)
        {
            // Binary deserialization runs no constructor or field initializer, so the logo stays
            // null until this line restores it from the serialized Bitmap.
            LogoSociete = Serialization.BitmapToBitmapSource(SERIALIZ_logoSociete);
        }

    }
}
