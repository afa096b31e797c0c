/*
 * Gathers what one report holds: its inspections, company, author, title, comment and Word
 * template, all marked for binary serialization. A static helper recognizes report files by the
 * ".rap" extension. An Enum extension method turns a value into the text of its Description
 * attribute when it has one.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml.Serialization;
using System.Windows.Ink;
using System.Drawing.Imaging;
using System.Windows;
using WeldaTix.ViewModel;


namespace WeldaTix.Model.Rapport
{
    [Serializable()]
    class RapportModel
    {

        public List<InspectionModel> ListeInspectionModel { get => listeInspectionModel; }

        

        /// <summary>
        /// Created once and exposed without a setter, so callers fill this same list in place.
        /// </summary>
        private List<InspectionModel> listeInspectionModel = new List<InspectionModel>();


        public SocieteModel Societe { get => societe; set => societe = value; }
        public AuteurModel Auteur { get => auteur; set => auteur = value; }   
        public string Titre { get => titre; set => titre = value; }
        public string Commentaire { get => commentaire; set => commentaire = value; }
        public TripletTemplateWord TemplateWord { get => templateWord; set => templateWord = value; }
        public static string ExtensionRap { get => extensionRap; }

        /// <summary>
        /// Company and author start as empty objects rather than null; the template has no default.
        /// </summary>
        private SocieteModel societe = new SocieteModel();
        private AuteurModel auteur = new AuteurModel();
        private TripletTemplateWord templateWord;

        private static string extensionRap = ".rap";

        private string titre;
        private string commentaire;


        public static bool IsRapFile(Uri uri)
        {
            // Lower-cases the extension of the URI's local path, so both report.rap and REPORT.RAP
            // match.
            if (System.IO.Path.GetExtension(uri.LocalPath).ToLower() == extensionRap)
            {
                return true;
            }

            return false;
        }


    }
    static class EnumGetDescription
    {
        public static string GetDescription(this Enum enumObj)
        {
            System.Reflection.FieldInfo fieldInfo = enumObj.GetType().GetField(enumObj.ToString());

            object[] attribArray = fieldInfo.GetCustomAttributes(false);

            // A member with no attributes falls back to its own name; otherwise only the first
            // attribute is read, cast as a DescriptionAttribute.
            if (attribArray.Length == 0)
            {
                return enumObj.ToString();
            }
            else
            {
                System.ComponentModel.DescriptionAttribute attrib = attribArray[0] as System.ComponentModel.DescriptionAttribute;
                return attrib.Description;
            }
        }
    }
}
