/*
 * Keeps a map from serial-number strings to integer points, loads it from an XML file in the data
 * directory at construction and writes it back each time the main window raises Closing. It also
 * offers a command that opens, or brings to the front, the fused-image child window of the active
 * IR image. The command is enabled only when the active MDI child is an IR image view model whose
 * ImageNumVM is set. SerializableDictionary supplies the XML form: WriteXml emits
 * Items/item/key/value elements and ReadXml collects item elements while stepping past any other
 * node.
 */
using WeldaTix.Model;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace WeldaTix.ViewModel
{
    class GestionImageFusionneeViewModel : ViewModelBase
    {

        private MainViewModel mainViewModel;
        public MainViewModel MainViewModel { get => mainViewModel; set => mainViewModel = value; }

        /// <summary>
        /// Initialised here so the map is usable even if loading never replaces it.
        /// </summary>
        private SerializableDictionary<String, PointInt> correspondanceNoSerieCameraPosition = new SerializableDictionary<string, PointInt>();
        public SerializableDictionary<String, PointInt> CorrespondanceNoSerieCameraPosition
        {
            get { return correspondanceNoSerieCameraPosition; }
            set { correspondanceNoSerieCameraPosition = value; OnPropertyChanged("CorrespondanceNoSerieCameraPosition"); }
        }

        #region *********************************************************  COMMANDE  *********************************************************  
        private System.Windows.Input.ICommand ouvrirImageFusionnee;
        public System.Windows.Input.ICommand OuvrirImageFusionnee
        {
            get
            {
                if (ouvrirImageFusionnee == null)
                {
                    // Built once on first access and cached, so every binding shares the same
                    // command instance.
                    ouvrirImageFusionnee = new RelayCommand(
                        () => DoOuvrirImageFusionnee(),
                        () => CanDoOuvrirImageFusionnee());
                }
                return ouvrirImageFusionnee;
            }
        }
        #endregion

        #region *********************************************************  CONSTRUCTEUR  *********************************************************  
        public GestionImageFusionneeViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            // The save runs on every Closing event, even one that is later cancelled.
            mainViewModel.MainWindow.Closing += ClosingMainWindow;

            // Runs during construction, so the map is filled before any caller can read it.
            LoadCorrespondanceNoSerieCameraPosition();
        }
        
        #endregion

        #region *********************************************************  LIEN VERS VUE  *********************************************************  
        #endregion

        #region *********************************************************  METHODE PRIVEE  *********************************************************  
        private void LoadCorrespondanceNoSerieCameraPosition()
        {
            try
            {
                // The path is a plain concatenation, so LocalPath must already end with a
                // separator.
                using (XmlReader inputFile = XmlReader.Create(App.DataDirectory.LocalPath + "correspondanceNoSerieCameraPosition.xml"))
                {
                    correspondanceNoSerieCameraPosition.ReadXml(inputFile);
                    
                }
            }
            catch 
            {
                // Any failure (missing file, malformed XML, or a duplicate key thrown by Add)
                // discards the partly read entries and starts again from an empty map.
                correspondanceNoSerieCameraPosition = new SerializableDictionary<string, PointInt>();
            }

            
          
        }

        private void ClosingMainWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            using (XmlWriter outputFile = XmlWriter.Create(App.DataDirectory.LocalPath + "correspondanceNoSerieCameraPosition.xml"))
            {
                correspondanceNoSerieCameraPosition.WriteXml(outputFile);
            }
        }

        private bool CanDoOuvrirImageFusionnee()
        {
            // The pattern match both tests the type and binds imageIRVM, so the ImageNumVM check
            // only runs on an IR image.
            if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRVM && imageIRVM.ImageNumVM != null) return true;
            else return false;
        }
        private void DoOuvrirImageFusionnee()
        {
            // The type is checked again because Execute can be called without CanExecute being
            // consulted first.
            if(mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRVM)
            OpenImageFusionnee( imageIRVM);
        }

        public void OpenImageFusionnee(ImageIRViewModel imageIRVM)
        {
            // The fused view model is created lazily and stored on the IR view model, so later
            // calls reuse the same instance instead of building a new one.
            if (imageIRVM.ImageFusionneeViewModel == null)
            {
                ImageFusionneeViewModel imageFusionneeViewModel = new ImageFusionneeViewModel( mainViewModel, imageIRVM, imageIRVM.ImageNumVM);
                imageIRVM.ImageFusionneeViewModel = imageFusionneeViewModel;
            }
            //si l'image fusionnée n'est pas déjà ouvert en mdiChild alors on l'ouvre, le dessin et la calibration de recalera dans le constructeur
            if (!mainViewModel.RelViewModel.MdiChildren.Contains(imageIRVM.ImageFusionneeViewModel))
            {
                // The child is opened first and only then positioned; positioning relies on the
                // freshly opened MDI child.
                mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChild(imageIRVM.ImageFusionneeViewModel);  
                imageIRVM.ImageFusionneeViewModel.PositionnerImageFusionneeOuvertureMdiChild();
            }
            //sinon l'image fusionnée est parmi la liste des mdiChild ouvert on met le focus dessus
            else
            {
                // Already open: only focus moves, and the existing window keeps its position.
                imageIRVM.ImageFusionneeViewModel.MdiChild.Focus();
            }
        }

        #endregion
    }

    //clas qui implémente les dictionnary serialisero,albe en xml sauf pour la le TKEy et TValue entre des classes serialisables
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Returning null is allowed by IXmlSerializable; no schema is offered.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Serializers are built on every call, one for each generic type argument.
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // The flag must be read before Read, which moves on and would report on the next node;
            // an empty element yields no entries.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;
            
            bool Continue = true;
           
            // The loop ends at the first end tag or when Read returns false at the end of the
            // stream. On a fresh reader, the fallback Read steps over the declaration and the
            // Items start tag until the first item.
            while (!(reader.NodeType == XmlNodeType.EndElement) && Continue)
            {
                // Each item must hold a key element, then a value element, each wrapping one
                // serialized object; Add throws on a duplicate key.
                if (reader.Name == "item")
                {
                    reader.ReadStartElement("item");

                    reader.ReadStartElement("key");
                    TKey key = (TKey)keySerializer.Deserialize(reader);
                    reader.ReadEndElement();

                    reader.ReadStartElement("value");
                    TValue value = (TValue)valueSerializer.Deserialize(reader);
                    reader.ReadEndElement();

                    this.Add(key, value);
                    reader.ReadEndElement();

                    // MoveToContent skips whitespace, so the next Name test sees the following
                    // item or the closing Items tag.
                    reader.MoveToContent();
                }
                else if (reader.Name == "configSettings" || reader.Name == "donateur" || reader.Name == "dernierRepertoire" || reader.Name == "camera" || reader.Name == "image" || reader.Name == "caption" || reader.Name == "calibrationImageIR" || reader.Name == "calibrationImageVi" || reader.Name == "renameRule" || reader.Name == "imageHotBoxCurve" || reader.Name == "MdiPosition" || reader.Name == "datagridOption")
                {
                    //met a jour la position permettra a la fin de quitter le while
                    Continue = reader.Read();
                    
                }
                else
                {
                    //met à jour la position
                    Continue = reader.Read();
                }
            }
        }

        /// <summary>
        /// Writes a complete document, declaration included, so it expects a writer that has not
        /// written anything yet, as the file writer in ClosingMainWindow provides.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            writer.WriteStartDocument();
            writer.WriteStartElement("Items");
            foreach (var key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                // Each value is fetched by key lookup while the keys are enumerated, so the
                // dictionary must not change during writing.
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();

        }
    }
}
