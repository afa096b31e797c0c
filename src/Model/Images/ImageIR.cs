using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using WeldaTix.Model.Formes;
using WeldaTix.Model;
using WeldaTix.Model.Images;
using WeldaTix.Model.Utilities;
using Microsoft.Extensions.DependencyInjection;
using WeldaTix;
using WeldaTix.Model.Images.Bluetooth;
using WeldaTix.Model.Images.Chunk;
using  Infralution.Localization.Wpf;
using WeldaTix.Ressources;
using System.Reflection;
using System.Resources;

namespace WeldaTix.Model.Images
{
    /// <summary>
    /// Représente une image infrarouge avec ses paramètres de température, palette, et formes associées.
    /// Permet le chargement, l'analyse, la manipulation et l'exportation des images IR (.bmp et maintenant aussi .png).
    /// </summary>
    [Serializable]
    class ImageIR : ImageModel, IMaterielModel
    {
        #region DÉCLARATION DES VARIABLES REPRISES DE FICHIER.BMP
        #region DONNÉES DU FICHIER
        /// <summary>
        /// Fusion avec une image "classique" (dans le cas d'un focus Dual FX)
        /// </summary>
        private ImageFusionnee imageFusionnee;

        /// <summary>
        /// Tableau des températures réelles des pixels de l'image.
        /// </summary>
        private float[,] temperaturesActuelles;

        /// <summary>
        /// Tableau des températures actuellement utilisé pour créer l'image IR en fonction. Il est mis à jour quand une forme est déplacée.
        /// </summary>
        private float[,] temperaturesAffiches;

        /// <summary>
        /// Grandeurs physiques appliquées lors de la prise de la photo.
        /// </summary>
        private GrandeursPhysiques grandeursPhysiquesActuelles;

        /// <summary>
        /// Informations de campagne (date, numéro, id caméra)
        /// </summary>
        private InformationsCampagne informationsDeCampagne;

        /// <summary>
        /// Température minimum de l'image.
        /// </summary>
        private float tempMin;

        /// <summary>
        /// Température maximum de l'image.
        /// </summary>
        private float tempMax;

        /// <summary>
        /// Position du pixel ayant la température minimum.
        /// </summary>
        private Point tempMinPoint;

        /// <summary>
        /// Position du pixel ayant la température maximum.
        /// </summary>
        private Point tempMaxPoint;

        /// <summary>
        /// Température moyenne de l'image.
        /// </summary>
        private float tempMoy;

        /// <summary>
        /// Filled by UpdateResourceStrings and refreshed on every UI culture change.
        /// </summary>
        private string okBtn;
        private string invalidImageTitle;
        private string somethingWrongTryLater;
        private string invalidImageDesc;

        private ResourceManager _rmReleve = new ResourceManager("WeldaTix.Ressources.StringsReleve", Assembly.GetExecutingAssembly());
        #endregion
        #region PALETTE

        /// <summary>
        /// Permet de choisir les bornes de température haute que l'on affiche
        /// </summary>
        private float ajustementMax;

        /// <summary>
        /// Permet de choisir les bornes de température basse que l'on affiche
        /// </summary>
        private float ajustementMin;

        /// <summary>
        /// Borne supérieure de l'affichage isotherme de couleur
        /// </summary>
        private float? isothermeMax;

        /// <summary>
        /// Borne inférieure de l'affichage isotherme de couleur
        /// </summary>
        private float? isothermeMin;

        /// <summary>
        /// Opacité de l'affichage des couleurs par rapport aux isothermes
        /// </summary>
        private byte? isothermeOpacity;

        /// <summary>
        /// Couleur utilisée pour afficher les isothermes
        /// </summary>
        private Couleur isothermeColor = new Couleur() { A = 0, R = 0, G = 0, B = 0 };

        /// <summary>
        /// Chunk data
        /// </summary>
        private ChunkData chunkData;
        /// <summary>
        /// Chunk Image
        /// </summary>
        private ChunkImgc chunkImgc;
        /// <summary>
        /// Chunk Info
        /// </summary>
        private ChunkInfo chunkInfo;
        #endregion
        #region PALETTE
        /// <summary>
        /// Bibliothèque de palettes disponible pour l' image
        /// </summary>
        private Palette palettes;
        /// <summary>
        /// Numéro de la palette sélectionnée
        /// </summary>
        private e_Palette numeroPalette;
        #endregion
        #region CURSEUR
        /// <summary>
        /// Si un curseur est créé (quelle que soit la méthode) le pointeur de la souris est modifié lorsque que survole l'image. Il reprend sa forme de flèche lorsque la souris est en dehors de l'image.
        /// </summary>
        private bool autorisePointeur;

        /// <summary>
        /// Si défini, cette variable correspond à la température minimum donnée dans le chunkData et indique par défaut d'afficher le Curseur Min
        /// </summary>
        private bool minVisible;

        /// <summary>
        /// Si défini, cette variable correspond à la température maximum donnée dans le chunkData et indique par défaut d'afficher le Curseur Max
        /// </summary>
        private bool maxVisible;
        #endregion

        /// <summary>
        /// Valeur de la correction à appliquer aux températures
        /// </summary>
        private float tempCorrection;

        /// <summary>
        /// Liste de mesures commitées par ImageIR lors de la sélection de l'image IR
        /// </summary>
        private List<BtDeviceMeausure> listMeasure;
        #endregion
        #region Variables hors fichiers sérialisables (stockées dans le programme

        /// <summary>
        /// This field is not serialized, so it is null after deserialization.
        /// </summary>
        [NonSerialized]
        private BitmapSource screenshotImageFormes = null;
        [NonSerialized]
        private BitmapSource screenshotImageInitialeNoirEtBlanc = null;
        /// <summary>
        /// Serializable copy of screenshotImageInitialeNoirEtBlanc, filled while serializing and
        /// read back after deserialization.
        /// </summary>
        private System.Drawing.Bitmap SERIALIZ_screenshotImageInitialeNoirEtBlanc = null;

        private GrandeursPhysiques grandeursPhysiquesInitiales;

        /// <summary>
        /// Temperatures for raw readings 0 and 65535, set in RemplirFichierIR.
        /// </summary>
        float tempMinCamera;
        float tempMaxCamera;
        #endregion

        #region Données DataCubes
        /// <summary>
        /// Nombre de cercle présent sur l'image
        /// </summary>
        private int nbEllipse = 0;
        /// <summary>
        /// Nombre de rectangle présent sur l'image
        /// </summary>
        private int nbRectangle = 0;
        /// <summary>
        /// Nombre de polygone présent sur l'image
        /// </summary>
        private int nbPolygone = 0;
        /// <summary>
        /// Nombre de ligne présent sur l'image
        /// </summary>
        private int nbPolyline = 0;
        /// <summary>
        /// Nombre de point présent sur l'image
        /// </summary>
        private int nbPoint = 0;
        #endregion

        /// <summary>
        /// Image associée à l'image IR
        /// </summary>
        private ImageModel imageNum;

        #region PROPRIETES

        public ImageFusionnee ImageFusionnee { get { return imageFusionnee; } set { imageFusionnee = value; } }

        /// <summary>
        /// Permet d'accéder au tableau des températures réelles de l'image sans modifier l'image
        /// </summary>
        public float[,] TemperaturesActuelles { get { return temperaturesActuelles; } }

        /// <summary>
        /// Permet d'accéder au tableau des températures <see cref="temperaturesAffiches"/> sans rien modifier.
        /// </summary>
        public float[,] TemperaturesAffiches { get { return temperaturesAffiches; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempMin"/> sans pouvoir la modifier
        /// </summary>
        public float TempMin { get { return tempMin; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempMax"/> sans pouvoir la modifier
        /// </summary>
        public float TempMax { get { return tempMax; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempMaxPoint"/> sans pouvoir la modifier
        /// </summary>
        public Point TempMaxPoint { get { return tempMaxPoint; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempMinPoint"/> sans pouvoir la modifier
        /// </summary>
        public Point TempMinPoint { get { return tempMinPoint; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempMoy"/> sans pouvoir la modifier
        /// </summary>
        public float TempMoy { get { return tempMoy; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="ajustementMax"/>.
        /// </summary>
        public float AjustementMax { get { return ajustementMax; } set { ajustementMax = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="ajustementMin"/>.
        /// </summary>
        public float AjustementMin { get { return ajustementMin; } set { ajustementMin = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="isothermeMax"/>
        /// </summary>
        public float? IsothermeMax { get { return isothermeMax; } set { isothermeMax = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="isothermeMin"/>
        /// </summary>
        public float? IsothermeMin { get { return isothermeMin; } set { isothermeMin = value; } }
        
        /// <summary>
        /// Permet d'accéder à la variable <see cref="isothermeMax"/> sans pouvoir la modifier.
        /// </summary>
        public float? IsothermeMaxAffichage { get { return isothermeMax; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="isothermeMin"/> sans pouvoir la modifier.
        /// </summary>
        public float? IsothermeMinAffichage { get { return isothermeMin; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="isothermeOpacity"/>
        /// </summary>
        public byte? IsothermeOpacity { get { return isothermeOpacity; } set { isothermeOpacity = value; } }

        /// <summary>
        /// Permet d'accéder à la couleur <see cref="isothermeColor"/>.
        /// </summary>
        public Couleur IsothermeColor { get { return isothermeColor; } set { isothermeColor = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="chunkData"/> sans pouvoir la modifier.
        /// </summary>
        public ChunkData ChunkData { get { return chunkData; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="chunkImgc"/> sans pouvoir la modifier.
        /// </summary>
        public ChunkImgc ChunkImgc { get { return chunkImgc; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="chunkInfo"/> sans pouvoir la modifier.
        /// </summary>
        public ChunkInfo ChunkInfo { get { return chunkInfo; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="autorisePointeur"/>. Lorsque défini à <see langword="true"/>, la souris se comporte différemment lorsque le pointeur est au-dessus de l'image.
        /// </summary>
        public bool AutorisePointeur { get { return autorisePointeur; } set { autorisePointeur = value; } }
        
        /// <summary>
        /// Permet d'accéder à la variable <see cref="minVisible"/>. Si <see langword="true"/>, un curseur Min sera affiché par défaut.
        /// </summary>
        public bool MinVisible { get { return minVisible; } set { minVisible = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="maxVisible"/>. Si <see langword="true"/>, un curseur Max sera affiché par défaut.
        /// </summary>
        public bool MaxVisible { get { return maxVisible; } set { maxVisible = value; } }

        /// <summary>
        /// Valeur actuelle maximale de l'affichage des couleurs
        /// </summary>
        public float BorneSupPalette { get { return Math.Min(ajustementMax, tempMax); } }

        /// <summary>
        /// Valeur actuelle minimale de l'affichage des couleurs
        /// </summary>
        public float BorneInfPalette { get { return Math.Max(ajustementMin, tempMin); } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="grandeursPhysiquesActuelles"/>
        /// </summary>
        public GrandeursPhysiques GrandeursPhysiquesActuelles { get { return grandeursPhysiquesActuelles; } set { grandeursPhysiquesActuelles = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="listMeasure"/> 
        /// </summary>
        public List<BtDeviceMeausure> ListMeasure { get { return listMeasure; } set { listMeasure = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="informationsDeCampagne"/>
        /// </summary>
        public InformationsCampagne InformationsDeCampagne { get { return informationsDeCampagne; } set { informationsDeCampagne = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="numeroPalette"/> 
        /// </summary>
        public e_Palette NumeroPalette { get { return numeroPalette; } set { numeroPalette = value; } }

        /// <summary>
        /// Permet d'accéder à la bitmap de la palette actuelle sans pouvoir la modifier
        /// </summary>
        public BitmapSource BitmapPalette
        {
            get
            {
                // The palette bitmap spans the image minimum and maximum and applies the clamped
                // bounds, the isotherm and its colour.
                return palettes.GetPalette(numeroPalette, tempMin, tempMax, BorneInfPalette, BorneSupPalette, isothermeMin, isothermeMax, isothermeOpacity, isothermeColor);
            }
        }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="palettes "/> sans pouvoir la modifier
        /// </summary>
        public Palette Palettes { get { return palettes; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempCorrection"/>.
        /// </summary>
        public float TempCorrection { get { return tempCorrection; } set { tempCorrection = value; } }

        /// <summary>
        /// Liste des formes associées à l'image infrarouge.
        /// </summary>
        public List<FormeModel> Formes { get { return formes; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="screenshotImageFormes"/>
        /// </summary>
        public BitmapSource ScreenshotImageFormes { get { return screenshotImageFormes; } set { screenshotImageFormes = value; } }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="grandeursPhysiquesInitiales"/>
        /// </summary>
        public GrandeursPhysiques GrandeursPhysiquesInitiales
        {
            get { return grandeursPhysiquesInitiales; }
        }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempMinCamera"/>
        /// </summary>
        public float TempMinCamera
        {
            get { return tempMinCamera; }
            set { tempMinCamera = value; }
        }

        /// <summary>
        /// Permet d'accéder à la variable <see cref="tempMaxCamera"/>
        /// </summary>
        public float TempMaxCamera
        {
            get { return tempMaxCamera; }
            set { tempMaxCamera = value; }
        }

        /// <summary>
        /// Propriété pour accéder à la valeur de la variable <see cref="nbEllipse"/>
        /// </summary>
        public int NbEllipse
        {
            get { return nbEllipse; }
            set { nbEllipse = value; }
        }

        /// <summary>
        /// Propriété pour accéder à la valeur de la variable <see cref="nbRectangle"/>
        /// </summary>
        public int NbRectangle
        {
            get { return nbRectangle; }
            set { nbRectangle = value; }
        }
        /// <summary>
        /// Propriété pour accéder à la valeur de la variable <see cref="nbPoint"/>
        /// </summary>
        public int NbPoint
        {
            get { return nbPoint; }
            set { nbPoint = value; }
        }

        /// <summary>
        /// Propriété pour accéder à la valeur de la variable <see cref="nbPolygone"/>
        /// </summary>
        public int NbPolygone
        {
            get { return nbPolygone; }
            set { nbPolygone = value; }
        }

        /// <summary>
        /// Propriété pour accéder à la valeur de la variable <see cref="nbPolyline"/>
        /// </summary>
        public int NbPolyline
        {
            get { return nbPolyline; }
            set { nbPolyline = value; }
        }


        /// <summary>
        /// Permet d'accéder à la variable <see cref="imageNum"/>
        /// </summary>
        public ImageModel ImageNum
        {
            get { return imageNum; }
            set { imageNum = value; }
        }
        /// <summary>
        /// Permet d'accéder à la variable <see cref="screenshotImageInitialeNoirEtBlanc"/> sans pouvoir la modifier
        /// </summary>
        public BitmapSource ScreenshotImageInitialeNoirEtBlanc
        {
            get
            {
                return screenshotImageInitialeNoirEtBlanc;
            }
        }

        /// <summary>
        /// Variable d'accessibilité pour savoir sur l'ImageIR qui porte un matériel
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Origine de l'image : 0 par défaut, 1 pour un fichier PNG dont le chunk imGC dépasse 300000 octets
        /// </summary>
        public int Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        /// <summary>
        /// Extension des fichiers acceptés par MERTIX
        /// </summary>
        static string extension = ".bmp";
        /// <summary>
        /// Deuxième extension des fichiers acceptés par MERTIX
        /// </summary>
        static string extension2 = ".png";

        private int origin;
        private bool visible;
        #endregion

        /// <summary>
        /// Liste des formes associées à l'image infrarouge.
        /// </summary>
        private List<FormeModel> formes = new List<FormeModel>();

        /// <summary>
        /// Constructeur de la classe orientée par URI.
        /// Il doit être créé à partir d'un fichier .bmp ou .png respectant le format MERTIX.
        /// </summary>
        /// <param name="uri">URI du fichier .bmp ou .png</param>
        /// <param name="palettes">Palette Bitmap des couleurs</param>
        public ImageIR(Uri uri, Palette palettes) : base(uri)
        {
            this.palettes = palettes;

            // ================= Events =================
            CultureManager.UICultureChanged += OnLanguageChanged;
            // The strings are loaded before parsing because both parsers can show the error dialog
            // using them.
            UpdateResourceStrings();

            // The extension test is case-insensitive. For any other extension nothing is parsed,
            // RemplirFichierIR returns early and no temperatures exist.
            if (Path.GetExtension(uri.LocalPath).ToLower() == extension)
            {
                ParserFichierBMP(uri);
            } 
            else if (Path.GetExtension(uri.LocalPath).ToLower() == extension2)
            {
                origin = ParserFichierPNG(uri);
            }
            // Only the parsers above show the dialog texts, so the static event lets the image go
            // once they have run.
            CultureManager.UICultureChanged -= OnLanguageChanged;

            RemplirFichierIR();

            // The palette and preview are saved after the first render and restored below, so the
            // temporary palette only affects the black-and-white screenshot.
            e_Palette NoPalAct = NumeroPalette;
            BitmapSource apercuImageAct = ApercuImage;

            // A mean in the lower 40 % of the range selects BLACKFUSION, otherwise BLACK is used.
            // Example: a minimum of 10 and a maximum of 60 give a threshold of 0.4 × 50 + 10 = 30,
            // so a mean of 25 selects BLACKFUSION.
            if (TempMoy < (0.4 * (TempMax - TempMin) + TempMin))
            {
                NumeroPalette = e_Palette.PALETTE_BLACKFUSION;
            }
            else
            {
                NumeroPalette = e_Palette.PALETTE_BLACK;
            }
            RecalculerBitmap();
            // ApercuImage is null when nothing was parsed, because RecalculerBitmap returns early
            // without temperatures.
            if (ApercuImage != null)
            {
                // Keeps a copy that is independent of the later renders that replace ApercuImage.
                screenshotImageInitialeNoirEtBlanc = ApercuImage.Clone();
            }
            else
            {
                screenshotImageInitialeNoirEtBlanc = null;
                Console.WriteLine("ApercuImage is null at constructor time.");
            }

            NumeroPalette = NoPalAct;
            ApercuImage = apercuImageAct;
        }

        /// <summary>
        /// Subscribed while the constructor parses the file, so that the dialog texts follow the UI
        /// language.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateResourceStrings();
        }

        /// <summary>
        /// Met à jour les chaines de texte au moment du détail de l'ImageIR
        /// </summary>
        private void UpdateResourceStrings()
        {
            okBtn = WeldaTix.Languages.Resources.OkBtn;
            invalidImageTitle = WeldaTix.Languages.Errors.InvalidImageTitle;
            somethingWrongTryLater = WeldaTix.Languages.Errors.SomethingWrongTryLater;
            invalidImageDesc = WeldaTix.Languages.Errors.InvalidImageDesc;
        }

        // ##### Parseurs de fichier #####        
        /// <summary>
        /// Parse les chunks du fichier .bmp et enregistre leur contenu dans les variables internes de la classe.
        /// </summary>
        /// <param name="uri">Le lien du fichier .bmp a analyser.</param>
        private void ParserFichierBMP(Uri uri)
        {
            int tailleTab = 0;
            byte[] tabFich = LectureFichier.getByteTabFromUri(uri, null, ref tailleTab, 0);
            // Bytes 2 to 5 of a BMP header hold the declared file size, so the camera chunks are
            // read from the bytes that follow the bitmap itself. A file with nothing past that
            // size gets the error dialog instead of being parsed.
            int indice0 = LectureFichier.ValeurChamp(tabFich, 2, 4, true);
            origin = 0;
            if (tabFich.Length > indice0)
            {                
                int indice = indice0;
                int offsetCHdata = 0;
                int tailleCHdata = 0;
                bool okCHimgc = false;

                int tailleChunk = 0;
                bool finBoucle = false;

                uint[] tableauValeurCRC = CreationTableCRC();
                while (finBoucle == false)
                {
                    #region LECTURE DES CHAMPS EN-TÊTE ( LONGUEUR + TYPE ) ET VERIF CRC
                    tailleChunk = LectureFichier.ValeurChamp(tabFich, indice, 4, true);
                    indice += 4;
                    if (!ChunkDansLimites(indice, tailleChunk, tabFich.Length))
                    {
                        throw new Exception();
                    }
                    String chunkType = new ASCIIEncoding().GetString(tabFich, indice, 4);
                    // The stored CRC sits right after the data, 4 bytes of type plus tailleChunk
                    // bytes past indice.
                    uint valeurCrcParse = (uint)LectureFichier.ValeurChamp(tabFich, indice + 4 + tailleChunk, 4, true);

                    // The CRC covers the type and the data but not the length field, so the range
                    // starts at the type and spans tailleChunk + 4 bytes. Any mismatch aborts the
                    // whole load with an exception.
                    if (!VerificationCRC(tabFich, indice, tailleChunk + 4, tableauValeurCRC, true, valeurCrcParse))
                    {
                        throw new Exception();
                    }

                    indice += 4;
                    #endregion

                    #region RÉCUPÉRATION DES DIFFÉRENTS CHUNKS
                    // daTA can only be decoded together with imGC. Whichever of the two comes
                    // first, ChunkData is built when the second one is reached. Chunk types not
                    // listed are skipped.
                    switch (chunkType)
                    {
                        case "daTA":
                            offsetCHdata = indice;
                            tailleCHdata = tailleChunk;
                            if (okCHimgc)
                            {
                                chunkData = new ChunkData(tabFich, indice, ChunkImgc, tailleChunk);
                            }
                            break;
                        case "imGC":
                            chunkImgc = new ChunkImgc(tabFich, indice, true, 0);
                            // A stored offset of 0 means daTA has not been seen yet. A real offset
                            // is never 0, because chunk data always follows a header.
                            if (offsetCHdata != 0)
                            {
                                chunkData = new ChunkData(tabFich, offsetCHdata, ChunkImgc, tailleCHdata);
                            }
                            
                            okCHimgc = true;
                            break;
                        case "inFO":
                            chunkInfo = new ChunkInfo(tabFich, indice, tailleChunk, true);
                            break;
                    }
                    #endregion
                    // Skips the data and the 4-byte CRC. The loop ends only when the last chunk
                    // finishes exactly at the end of the file; any leftover bytes are read as the
                    // start of another chunk.
                    indice += tailleChunk + 4;
                    if (indice == tabFich.Length)
                    {
                        finBoucle = true;
                    }
                }
            }
            else
            {
                #region Toast
                
                ShowErrorPopup(invalidImageDesc);
                #endregion
            }
        }
        private void ShowErrorPopup(string message)
        {
            // GetRequiredService throws InvalidOperationException when no IUserInteraction is
            // registered.
            IUserInteraction ui = App.Services.GetRequiredService<IUserInteraction>();

            // Message fallback si vide
            if (string.IsNullOrEmpty(message))
                message = somethingWrongTryLater;

            ui.ShowMessageDialog(invalidImageTitle, message, okBtn);
        }
        /// <summary>
        /// Méthode pour parser les chunk du fichier .png et enregistrer les chunks dans les variables internes
        /// </summary>
        /// <param name="uri">URI du fichier PNG (chemin vers le fichier)</param>
        private int ParserFichierPNG(Uri uri)
        {
            int tailleTab = 0;
            // This local shadows the origin field, so only the return value reaches the field,
            // through the constructor.
            int origin = 0;
            // Only files containing inFO, daTA and imGC chunks are parsed. Otherwise the error
            // dialog is shown and 0 is returned.
            if (ImageIR.IsImageIRFile(uri))
            {
                byte[] tabFich = LectureFichier.getByteTabFromUri(uri, null, ref tailleTab, 0);
                // A PNG file starts with an 8-byte signature before the first chunk.
                int indice = 8; //Les premiers octets sont l'identifiant du fichier

                #region DECLARATION DES VARIABLES UTILES
                int tailleChunk = 0;
                int offsetChunkData = 0;
                int tailleChunkData = 0;
                bool okChImgc = false;
                uint[] tableauValeurCRC = CreationTableCRC();
                ASCIIEncoding encodage = new ASCIIEncoding();
                #endregion

                while (indice < tailleTab)
                {
                    string chunkType;
                    uint valeurCrcParse;
                    #region LECTURE DES CHAMPS EN-TÊTE ( LONGUEUR + TYPE + CRC CHUNK)
                    // PNG stores chunk lengths and CRCs big-endian.
                    tailleChunk = LectureFichier.ValeurChamp(tabFich, indice, 4, false);

                    indice += 4;
                    if (!ChunkDansLimites(indice, tailleChunk, tabFich.Length))
                    {
                        throw new Exception();
                    }
                    chunkType = encodage.GetString(tabFich, indice, 4);
                    valeurCrcParse = (uint)LectureFichier.ValeurChamp(tabFich, indice + 4 + tailleChunk, 4, false);

                    if (!VerificationCRC(tabFich, indice, tailleChunk + 4, tableauValeurCRC, true, valeurCrcParse))
                    {
                        throw new Exception();
                    }

                    indice += 4;
                    #endregion

                    #region RÉCUPÉRATION DES DIFFÉRENTS CHUNKS
                    switch (chunkType)
                    {
                        case "inFO":
                            chunkInfo = new ChunkInfo(tabFich, indice, tailleChunk, true);
                            break;
                        case "daTA":
                            offsetChunkData = indice;
                            tailleChunkData = tailleChunk;
                            if (okChImgc)
                            {
                                chunkData = new ChunkData(tabFich, indice, ChunkImgc, tailleChunk);
                            }
                            break;
                        case "imGC":
                            // An imGC chunk larger than 300000 bytes selects origin 1. That value
                            // is passed to ChunkImgc and returned.
                            if(tailleChunk >300000)
                            {
                                origin = 1;
                            }
                            chunkImgc = new ChunkImgc(tabFich, indice, true, origin);
                            if (offsetChunkData != 0)
                            {
                                chunkData = new ChunkData(tabFich, offsetChunkData, ChunkImgc, tailleChunkData);
                            }
                            okChImgc = true;
                            break;
                    }
                    #endregion

                    indice += tailleChunk + 4;
                }
                return origin;
            }
            else
            {
                #region Toast 
                
                ShowErrorPopup(invalidImageDesc);
            }
            #endregion
            return 0;
        }

        #region REMPLISSAGE DU FICHIER .BMP
        /// <summary>
        /// Utilisé après le parsage du fichier pour remplir les variables de la classe permettant de décrire l'image IR avec les informations qu'elles contiennent.<br/>
        /// - Palette (met à jour le numéro de palette actuelle)<br/>
        /// - Grandeurs physiques (suivant les infos du <see cref="chunkData"/> et en en faisant un doublon dans <see cref="grandeursPhysiquesInitiales"/>)<br/>
        /// - Informations de campagne (à partir des informations du <see cref="chunkData"/>)<br/>
        /// - Calcul du tableau des températures en °C
        /// - (si défini dans <see cref="chunkData"/>) Création de la curseur (point, rectangle, ligne ou isotherme)<br/>
        /// - (si défini dans <see cref="chunkData"/>) Mise à jour de <see cref="ajustementMin"/> et <see cref="ajustementMax"/> pour correspondre à ces informations
        /// </summary>
        private void RemplirFichierIR()
        {
            #region PALETTE
            // Without a daTA chunk decoded against imGC nothing else can be filled. The
            // temperatures stay null and later rendering is skipped.
            if (chunkData == null)
            {
                Console.WriteLine("chunkData is null in RemplirFichierIR");
                return;
            }

            numeroPalette = chunkData.DispPaletteType;
            #endregion

            #region GRAND PHYS ET INFO CAMPAGNE
            float transmittance = chunkData.CalTransmittance;
            // For origin-1 images, TransHublot is multiplied into the calibration transmittance.
            // Example: 0.95 × 0.9 gives 0.855.
            if (chunkData.Origin == 1)
            {
                transmittance *= chunkData.TransHublot;
            }
            // These are only set here and only exposed through a getter, so they keep the values
            // read from the file. CalculerTableauTemperature receives both sets.
            grandeursPhysiquesInitiales = new GrandeursPhysiques(chunkData.CalEmissivity, chunkData.AcqMountContactTemp, transmittance);
            grandeursPhysiquesActuelles = new GrandeursPhysiques(chunkData);
            // chunkInfo must have been set by an inFO chunk, because it is dereferenced here.
            informationsDeCampagne = new InformationsCampagne(chunkData.AcqDateTime, chunkInfo.IDENT_);
            #endregion
            #region Température initiale de la caméra
            // A gain of 1 with an offset of 0 falls back to a fixed range of -20 to 250 °C.
            if ((chunkImgc.OffsetB == 0) && (chunkImgc.GainA == 1))
            {
                tempMinCamera = -20;
                tempMaxCamera = 250;
            }
            else
            {
                // Otherwise the range is the temperature at raw readings 0 and 65535, computed as
                // (raw - OffsetB) / GainA. Example: GainA 100 and OffsetB 2000 give -20 and about
                // 635.
                tempMinCamera = (0 - chunkImgc.OffsetB) / chunkImgc.GainA;
                tempMaxCamera = (65535 - chunkImgc.OffsetB) / chunkImgc.GainA;
            }
            #endregion
            #region CALCUL TABLEAU TEMPÉRATURES EN °C
            // Dimension 0 is the rows (height) and dimension 1 the columns (width), as in every
            // loop of this class.
            temperaturesActuelles = new float[chunkImgc.Donnees.GetLength(0), chunkImgc.Donnees.GetLength(1)];
            // Origin-1 images use their own conversion, which takes only the actual quantities and
            // no camera range.
            if (chunkData.Origin == 1)
            {
                GrandeursPhysiques.CalculerTableauTemperature1958(grandeursPhysiquesActuelles, chunkImgc.Donnees, temperaturesActuelles);
            }
            else
            {
                GrandeursPhysiques.CalculerTableauTemperature(grandeursPhysiquesInitiales, grandeursPhysiquesActuelles, chunkImgc.Donnees, temperaturesActuelles, tempMinCamera, tempMaxCamera);
            }
            #endregion

            #region Bluetooth (Mesure)
            // The list holds one entry per measure of every device, so a device with three
            // measures yields three entries. When Bluetooth is off the list is null rather than
            // empty.
            if (chunkData.BtActivated == 1)
            {
                listMeasure = new List<BtDeviceMeausure>();
                foreach (BluetoothDeviceMeasure chunkDevice in chunkData.Bluetooth.ListBTDevice)
                {
                    foreach (BtMeasure chunkMeasure in chunkDevice.ListMeasure)
                    {   
                        BtDeviceMeausure DeviceMeasure = new BtDeviceMeausure(chunkDevice, chunkMeasure);
                        listMeasure.Add(DeviceMeasure);
                    }
                }
            }
            else
            {
                listMeasure = null;
            }
            #endregion
            // The order matters here. Cursors add the shapes that CalculTemperaturesAffiche
            // merges, and the statistics read the merged array. The saved palette bounds are
            // checked against those statistics, and the bitmap uses the resulting bounds.
            AffichageCurseur();
            CalculTemperaturesAffiche();
            // On a fresh load both adjustments are 0, so this call sets them to the full image
            // range before AffichageAjustement may replace them.
            CalculerStatImageIR();
            AffichageAjustement();
            RecalculerBitmap();
        }

        #region AFFICHAGE CURSEURS
        /// <summary>
        /// Vérifie le type de curseur (propriété <see cref="ChunkData.CursType"/>) et applique les traitements nécessaires pour chaque curseur :<br/>
        /// - curseurs Min et Max<br/>
        /// - 1 à 3 curseurs de point<br/>
        /// - rectangle de mesure<br/>
        /// - Propriétés liées à la ligne de mesure (point de départ, point d'arrivée)<br/>
        /// - isotherme<br/>
        /// </summary>
        private void AffichageCurseur()
        {
            // CursType codes differ by origin. For origin 1, 2 is a rectangle and 3 is up to three
            // points; otherwise 2 is a single point and 3 is a square.
            if (chunkData.Origin == 1)
            {
                switch (ChunkData.CursType)
                {
                    case 1:
                        minVisible = true;
                        maxVisible = true;
                        break;
                    case 2:
                        RectangleModel rectangle1958 = new RectangleModel();
                        // The rectangle is centred on the cursor. Example: CursSize 40 at (100,
                        // 80) gives a top-left corner of (80, 60) and a size of 40 × 40, or 40 ×
                        // 30 when CursSquareType is not 0.
                        rectangle1958.RectanglePointTopLeft = new Point(chunkData.CursX - chunkData.CursSize / 2, chunkData.CursY - chunkData.CursSize / 2);
                        rectangle1958.RectangleWidth = chunkData.CursSize;
                        if (ChunkData.CursSquareType == 0)
                        {
                            rectangle1958.RectangleHeight = chunkData.CursSize;
                        }
                        else
                        {
                            rectangle1958.RectangleHeight = chunkData.CursSize * 3 / 4;
                        }
                        rectangle1958.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                        rectangle1958.ImageIR = this;
                        formes.Add(rectangle1958);
                        break;
                    case 3:
                        PointModel premierPoint1958 = new PointModel();
                        premierPoint1958.Point = new Point(chunkData.CursX, chunkData.CursY);
                        premierPoint1958.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                        premierPoint1958.ImageIR = this;
                        formes.Add(premierPoint1958);

                        // The second and third points are only added when CursNumber is above 1
                        // and above 2 respectively.
                        if (ChunkData.CursNumber > 1)
                        {
                            PointModel deuxiemePoint1958 = new PointModel();
                            deuxiemePoint1958.Point = new Point(chunkData.Curs2X, chunkData.Curs2Y);
                            deuxiemePoint1958.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                            deuxiemePoint1958.ImageIR = this;
                            formes.Add(deuxiemePoint1958);
                        }

                        if (ChunkData.CursNumber > 2)
                        {
                            PointModel troisiemePoint1958 = new PointModel();
                            troisiemePoint1958.Point = new Point(chunkData.Curs3X, chunkData.Curs3Y);
                            troisiemePoint1958.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                            troisiemePoint1958.ImageIR = this;
                            formes.Add(troisiemePoint1958);
                        }
                        
                        break;
                    case 4:
                        PolylineModel ligne1958 = new PolylineModel();
                        // Builds a horizontal line across the full image width at the cursor row,
                        // with one vernier at the cursor's X.
                        ligne1958.PolylinePoints.Add(new Point(0, chunkData.CursY));
                        ligne1958.PolylinePoints.Add(new Point(chunkImgc.Largeur, chunkData.CursY));
                        ligne1958.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                        ligne1958.ImageIR = this;

                        ligne1958.Verniers.Add(new VernierModel(Mesures.GetPourcentageVernierByPoint(new Point(0, chunkData.CursY),
                                                                            new Point(chunkImgc.Largeur, chunkData.CursY),
                                                                            new Point(chunkData.CursX, chunkData.CursY))));
                        formes.Add(ligne1958);
                        ligne1958.GrapheAssocieOuvert = true;
                        break;
                    case 5:
                        // The isotherm band is CursIsoRef ± CursIsoWidth, drawn in opaque white.
                        // Example: a reference of 50 and a width of 5 give 45 to 55.
                        isothermeMax = chunkData.CursIsoRef + chunkData.CursIsoWidth;
                        isothermeMin = chunkData.CursIsoRef - chunkData.CursIsoWidth;
                        isothermeColor = new Couleur() { A = Colors.White.A, R = Colors.White.R, G = Colors.White.G, B = Colors.White.B };
                        isothermeOpacity = 255;
                        break;
                }
            }

            if (chunkData.Origin != 1)
            {
                switch (ChunkData.CursType)
                {
                    case 1:
                        minVisible = true;
                        maxVisible = true;
                        break;
                    case 2:
                        PointModel pointCurseur = new PointModel();
                        pointCurseur.Point = new Point(chunkData.CursX, chunkData.CursY);
                        pointCurseur.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                        pointCurseur.ImageIR = this;
                        formes.Add(pointCurseur);
                        break;
                    case 3:
                        RectangleModel rectangle = new RectangleModel();
                        // A square centred on (CursX, CursY) with side CursSize.
                        rectangle.RectanglePointTopLeft = new Point(chunkData.CursX - chunkData.CursSize / 2, chunkData.CursY - chunkData.CursSize / 2);
                        rectangle.RectangleHeight = chunkData.CursSize;
                        rectangle.RectangleWidth = chunkData.CursSize;
                        rectangle.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                        rectangle.ImageIR = this;
                        formes.Add(rectangle);
                        break;
                    case 4:
                        PolylineModel ligneCurseur = new PolylineModel();
                        ligneCurseur.PolylinePoints.Add(new Point(0, chunkData.CursY));
                        ligneCurseur.PolylinePoints.Add(new Point(chunkImgc.Largeur, chunkData.CursY));
                        ligneCurseur.GrandeursPhysiquesActuelles = new GrandeursPhysiques(grandeursPhysiquesActuelles);
                        ligneCurseur.ImageIR = this;

                        ligneCurseur.Verniers.Add(new VernierModel(Mesures.GetPourcentageVernierByPoint(new Point(0, chunkData.CursY), 
                                                                            new Point(chunkImgc.Largeur, chunkData.CursY), 
                                                                            new Point(chunkData.CursX, chunkData.CursY))));
                        formes.Add(ligneCurseur);
                        ligneCurseur.GrapheAssocieOuvert = true;
                        break;
                    case 5:
                        isothermeMax = chunkData.CursIsoRef + chunkData.CursIsoWidth;
                        isothermeMin = chunkData.CursIsoRef - chunkData.CursIsoWidth;
                        isothermeColor = new Couleur() { A = Colors.White.A, R = Colors.White.R, G = Colors.White.G, B = Colors.White.B };
                        isothermeOpacity = 255;
                        break;
                }
            }
            
        }
        #endregion

        #region AJUSTEMENT PALETTTE
        /// <summary>
        /// Méthode utilisée si présence d'ajustements dans le <see cref="chunkData"/> pour modifier <see cref="ajustementMin"/> et <see cref="ajustementMax"/>.
        /// </summary>
        private void AffichageAjustement()
        {
            // Les ajustements ne sont repris que s'ils sont verrouillés, ordonnés et compris entre les températures minimum et maximum de l'image
            if (chunkData.DispPaletteLock == 1 && chunkData.DispPaletteMin >= tempMin && chunkData.DispPaletteMin < chunkData.DispPaletteMax && chunkData.DispPaletteMax <= tempMax)
            {
                // If any of the conditions fails, the full range set by CalculerStatImageIR is
                // kept.
                ajustementMin = chunkData.DispPaletteMin;
                ajustementMax = chunkData.DispPaletteMax;
            }
        }
        #endregion
        #endregion

        #region VERIFICATION CRC
        /// <summary>
        /// Indique si un chunk (type, données et CRC) commençant à <paramref name="indice"/> tient entièrement dans le fichier.
        /// </summary>
        private static bool ChunkDansLimites(int indice, int tailleChunk, int longueur)
        {
            // The 8 covers the 4-byte type and the 4-byte CRC, because indice already points past
            // the length field. The long cast keeps a length near int.MaxValue from wrapping to a
            // negative sum. Example: indice 100 and tailleChunk 20 need at least 128 bytes in the
            // file.
            return tailleChunk >= 0 && indice >= 0 && (long)indice + 8 + tailleChunk <= longueur;
        }

        /// <summary>
        /// Méthode utilisée pour la création du tableau permettant la vérification des CRC des chunks des fichiers Bmp et Png.
        /// </summary>
        private uint[] CreationTableCRC()
        {
            uint c;
            uint[] tableauValeurCRC = new uint[256];
            // This is the reflected CRC-32 table with polynomial 0xEDB88320, the same one PNG uses
            // for chunk CRCs. It is built once per parse and passed to VerificationCRC.
            for (uint n = 0; n < 256; n++)
            {
                c = n;
                for (int k = 0; k < 8; k++)
                {
                    if ((c & 1) == 1)
                    {
                        c = 0xEDB88320 ^ (c >> 1);
                    }
                    else
                    {
                        c = c >> 1;
                    }                   
                }
                tableauValeurCRC[n] = c;
            }
            return tableauValeurCRC;
        }

        /// <summary>
        /// Méthode pour vérifier que les données des chunk sont bien les mêmes que celles du calcul du CRC pour garantir l'intégrité des données
        /// </summary>
        public static bool VerificationCRC(byte[] tab, int offset, int taille, uint[] crc_table, bool encodage, uint valeurCrcParse)
        {
            // Starts from all ones and inverts at the end, as CRC-32 requires. It checks taille
            // bytes beginning at offset.
            uint c = 0xffffffff;
            for (int n = 0; n < taille; n++)
            {
                c = crc_table[(c ^ (tab[offset + n])) & 0xFF] ^ (c >> 8);
            } 
            c = c ^ 0xFFFFFFFF;

            if (c == valeurCrcParse)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region CONVERT I6bit TO RGB24bit
        /// <summary>
        /// Calcule la conversion d'une couleur codée sur 16 bits (5-6-5) en 24 bits (RGB 8-8-8), mais renvoie toujours du vert.
        /// </summary>
        /// <param name="couleur">La couleur 16 bits à convertir.</param>
        /// <returns>Un objet <see cref="Color"/> vert.</returns>
        [Obsolete]
        private System.Windows.Media.Color ConvertColor16to24bpp(ushort couleur)
        {
            uint red = (uint)((couleur >> 11) & 0x1F);  // 5 bits
            int green = (couleur >> 5) & 0x3F;        // 6 bits
            uint blue = (uint)(couleur & 0x1F);        // 5 bits

            uint red8 = (uint)(red * 255 / 31);         // Scale 5-bit to 8-bit
            uint green8 = (uint)(green * 255) / 63; // Scale 6-bit to 8-bit
            uint blue8 = (uint)(blue * 255 / 31);       // Scale 5-bit to 8-bit

            return Color.FromRgb(0, 255, 0);
        }
        #endregion

        [Obsolete]
        private void Debug()
        {
            grandeursPhysiquesActuelles = new GrandeursPhysiques(chunkData.EnvEmissivity,
                                                                 chunkData.EnvHumidity,
                                                                 chunkData.CursIsoRef,
                                                                 chunkData.EnvDistance);
            informationsDeCampagne = new InformationsCampagne(chunkData.AcqDateTime, chunkInfo.IDENT_);
            temperaturesActuelles = chunkImgc.Donnees;
            CalculerStatImageIR();
            RecalculerBitmap();
        }

        /// <summary>
        /// Méthode permettant de calculer les statistiques sur la température de l'image IR.
        /// </summary>
        public void CalculerStatImageIR()
        {
            float ratioMax = 0;
            float ratioMin = 0;
            bool ratioInit = false;
            #region CalibrationPalette
            // Keeps the palette bounds at the same relative position when the extremes change.
            // Example: a range of 10–50 with bounds 20–40 gives ratios 0.25 and 0.75, and a new
            // range of 0–80 maps them to 20–60. A bound of exactly 0 counts as unset and resets
            // both bounds to the full range, and so does an image whose minimum equals its
            // maximum.
            if (ajustementMax != 0 && ajustementMin != 0)
            {
                if (tempMax != tempMin)
                {
                    ratioMax = (ajustementMax - TempMin) / (tempMax - TempMin);
                    ratioMin = (ajustementMin - TempMin) / (tempMax - TempMin);
                    ratioInit = true;
                }
            }
            #endregion
            #region TEMPERATURES
            // The statistics come from the displayed array, so shape temperatures count. The array
            // must hold at least one element.
            tempMax = temperaturesAffiches[0, 0];
            tempMin = temperaturesAffiches[0, 0];
            tempMoy = 0;
            for (int i = 0; i < temperaturesAffiches.GetLength(0); ++i)
            {
                for (int j = 0; j < temperaturesAffiches.GetLength(1); ++j)
                {
                    // Strict comparisons keep the first pixel reached in row order when values
                    // tie. X is the column and Y the row.
                    if (tempMax < temperaturesAffiches[i, j])
                    {
                        #region TEM MAX
                        tempMax = temperaturesAffiches[i, j];
                        tempMaxPoint.X = j;
                        tempMaxPoint.Y = i;
                        #endregion
                    }
                    if (tempMin > temperaturesAffiches[i, j])
                    {
                        #region TEM MIN
                        tempMin = temperaturesAffiches[i, j];
                        tempMinPoint.X = j;
                        tempMinPoint.Y = i;
                        #endregion
                    }
                    #region Temperature Moyenne
                    tempMoy += temperaturesAffiches[i, j];
                    #endregion
                }
            }
            #region TEMPERATURE MOYENNE
            // The mean is taken over every pixel. Example: a 320 × 240 image divides the sum by
            // 76800.
            tempMoy /= (float)(temperaturesAffiches.GetLength(0) * temperaturesAffiches.GetLength(1));
            #endregion
            #endregion
            #region CalibrationPalette2
            if (ratioInit)
            {
                ajustementMin = ratioMin * (tempMax - tempMin) + tempMin;
                ajustementMax = ratioMax * (tempMax - tempMin) + tempMin;
            }
            else
            {
                ajustementMin = tempMin;
                ajustementMax = tempMax;
            }
            #endregion
        }
        
        /// <summary>
        /// Modifie la correction appliqué à l'image IR
        /// </summary>
        /// <param name="newCorrection">Nouvelle Correction voulu</param>
        public void RecalculerTempEtStat(float newCorrection)
        {
            #region CalculTemperatures
            // Shifts each value by the difference from the previous correction, so corrections do
            // not accumulate. Example: going from 2 to 5 adds 3 to every pixel. tempCorrection is
            // only updated at the end, after every use of the old value.
            tempMax = temperaturesActuelles[0, 0] - tempCorrection + newCorrection;
            tempMin = temperaturesActuelles[0, 0] - tempCorrection + newCorrection;
            tempMoy = 0;
            for (int i = 0; i < temperaturesActuelles.GetLength(0); ++i)
            {
                for (int j = 0; j < temperaturesActuelles.GetLength(1); ++j)
                {
                    #region REPRISE ANCIENNE VALEUR
                    // temperaturesActuelles is changed in place while temperaturesAffiches is left
                    // as it was, so the statistics computed here ignore shapes.
                    temperaturesActuelles[i, j] += -tempCorrection + newCorrection;
                    #endregion
                    #region NOUVELLE TEST TEMPERATURE MAX ET MIN:
                    if (tempMax < temperaturesActuelles[i, j])
                    {
                        tempMax = temperaturesActuelles[i, j];
                        tempMaxPoint.X = j;
                        tempMaxPoint.Y = i;
                    }
                    if (tempMin > temperaturesActuelles[i, j])
                    {
                        tempMin = temperaturesActuelles[i, j];
                        tempMinPoint.X = j;
                        tempMinPoint.Y = i;
                    }
                    #region Temperature Moyenne
                    tempMoy += temperaturesActuelles[i, j];
                    #endregion
                    #endregion
                }
            }
            tempMoy /= (float)(temperaturesActuelles.GetLength(0) * temperaturesActuelles.GetLength(1));
            #endregion
            #region ISOTHERME
            // The isotherm bounds move by the same delta so that they stay on the same pixels.
            if (isothermeMax != null)
            {
                isothermeMax = isothermeMax + (-tempCorrection + newCorrection);
            }
            if (isothermeMin != null)
            {
                isothermeMin = isothermeMin + (-tempCorrection + newCorrection);
            }
            #endregion

            #region CALCUL MAXIMUM ET MINIMUM POUR AFFICHAGE
            // The palette bounds are reset to the full new range.
            ajustementMin = tempMin;
            ajustementMax = tempMax;
            #endregion

            this.tempCorrection = newCorrection;
        }

        #region Setpixel
        /// <summary>
        /// Colorie un pixel de l'image aux coordonnées <paramref name="x"/>,<paramref name="y"/> passées en paramètres à la couleur <paramref name="c"/>.
        /// </summary>
        /// <param name="bits">Tableau d'octets modifié lors de l'appel de la méthode</param>
        /// <param name="x">Coordonnée x du pixel que l'on souhaite colorier (de la gauche vers la droite)</param>
        /// <param name="y">Coordonnée y du pixel que l'on souhaite colorier (du haut vers le bas)</param>
        /// <param name="stride">Largeur de la Bitmap en octets (format = 24 bits)</param>
        /// <param name="c">Couleur donnée au pixel</param>
        public static void Setpixel(ref byte[] bits, int x, int y, int stride, Couleur c)
        {
            // Bytes are written in R, G, B order at x * 3 + y * stride, matching Rgb24. Example: x
            // 2, y 1 and stride 12 write bytes 18 to 20. Out-of-range coordinates throw
            // IndexOutOfRangeException.
            bits[x * 3 + y * stride] = c.R;
            bits[x * 3 + y * stride + 1] = c.G;
            bits[x * 3 + y * stride + 2] = c.B;
        }
        #endregion

        /// <summary>
        /// Détermine si un fichier donné par URI est un fichier MERTIX conforme (format, taille, ...).
        /// </summary>
        /// <param name="uri">Le lien du fichier à tester.</param>
        /// <returns>Vrai si le fichier est un fichier MERTIX conforme, faux sinon.</returns>
        public static bool IsImageIRFile(Uri uri)
        {
            int tailleTab = 0;
            if (Path.GetExtension(uri.LocalPath).ToLower() == extension)
            {
                try
                {
                    // tailleTab, as filled by getByteTabFromUri, is compared with the size
                    // declared at offset 2. Any read error returns false.
                    byte[] tabFich = LectureFichier.getByteTabFromUri(uri, 6, ref tailleTab, 0);
                    int indice0 = LectureFichier.ValeurChamp(tabFich, 2, 4, true);
                    if (tailleTab > (indice0))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            else if (Path.GetExtension(uri.LocalPath).ToLower() == extension2)
            {
                try
                {
                    byte[] tabFich = LectureFichier.getByteTabFromUri(uri, null, ref tailleTab, 0);

                    int indice = 8;
                    bool infoOk = false;
                    bool dataOk = false;
                    bool imgcOk = false;
                    // This only checks that the chunks are present. CRCs are not verified here, so
                    // a file can pass and still fail in the parser.
                    while (indice < tailleTab)
                    {
                        int tailleChunk = LectureFichier.ValeurChamp(tabFich, indice, 4, false);
                        // A negative length rejects the file. Reading past the end throws and is
                        // caught as false.
                        if (tailleChunk < 0)
                        {
                            return false;
                        }
                        indice += 4;
                        String chunkType = System.Text.Encoding.UTF8.GetString(tabFich, indice, 4);
                        if (chunkType.Equals("inFO"))
                        {
                            infoOk = true;
                        }
                        if (chunkType.Equals("daTA"))
                        {
                            dataOk = true;
                        }
                        if (chunkType.Equals("imGC"))
                        {
                            imgcOk = true;
                        }
                        // Skips the type, data and CRC to reach the next length field.
                        indice += 4+ tailleChunk + 4;
                    }
                    // All three chunks are required, in any order.
                    if (infoOk)
                    {
                        if (dataOk)
                        {
                            if (imgcOk)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Détermine si un fichier donné par URI est un fichier MERTIX conforme (format, taille, ...) possédant un son associé.
        /// </summary>
        /// <param name="uri">Le lien du fichier à tester.</param>
        /// <returns>Vrai si le fichier est un fichier MERTIX conforme, faux sinon.</returns>
        public static bool ImageIRFileHasWaveFile(Uri uri)
        {
            // Looks in the same folder for the same base name with .wav, so photo.bmp looks for
            // photo.wav.
            string pathSound = uri.LocalPath.Substring(0, uri.LocalPath.Length - Path.GetExtension(uri.LocalPath).Length) + ".wav";
            if (File.Exists(pathSound))
            {
                return true;
            }
            return false;          
        }
        
        /// <summary>
        /// Méthode pour recalculer la bitmap avec les paramètres actuels en cas de modification (température maximum et minimum, palette, isothermes)
        /// </summary>
        public void RecalculerBitmap()
        {
            PixelFormat pf = PixelFormats.Rgb24; // Type du stride

            // The preview is left unchanged when no temperatures were computed.
            if (temperaturesActuelles == null)
            {
                Console.WriteLine("temperaturesActuelles is NULL in RecalculerBitmap");
                return;
            }

            int largeur = temperaturesActuelles.GetLength(1);
            int hauteur = temperaturesActuelles.GetLength(0);

            // Adding width mod 4 pads each row of 3-byte pixels up to the next multiple of four.
            // Because 3w is congruent to -w mod 4, 3w + w%4 is always divisible by four. A width
            // of 5 gives 15 + 1 = 16 bytes, and a width of 6 gives 18 + 2 = 20.
            int rawStride = largeur * 3 + largeur % 4; // Stride de la bitmap arrondi au multiple de quatre supérieur
            byte[] rawImage = new byte[rawStride * hauteur];

            // Both pairs of bounds passed below are the clamped palette bounds. Example: an
            // ajustementMax of 80 with an image maximum of 60 gives 60.
            float borneSupPalette = this.BorneSupPalette;
            float borneInfPalette = this.BorneInfPalette;

            Couleur[] couleurs = palettes.GetCouleursFromPalette(numeroPalette);

            // Colours come from temperaturesAffiches, so shapes show in the picture.
            palettes.couleurImage(largeur, hauteur, rawStride, 
                                  ref temperaturesAffiches, ref rawImage, 
                                  borneInfPalette, borneSupPalette, 
                                  borneInfPalette, borneSupPalette, 
                                  isothermeMin, isothermeMax, isothermeOpacity, isothermeColor, couleurs);

            // At 96 DPI one array pixel maps to one device-independent unit.
            apercuImage = BitmapSource.Create(largeur, hauteur, 96, 96, pf, null, rawImage, rawStride);
        }

        /// <summary>
        /// Méthode pour calculer le tableau des températures affiches avec les formes
        /// </summary>
        public void CalculTemperaturesAffiche()
        {
            int width = temperaturesActuelles.GetLength(1);
            int height = temperaturesActuelles.GetLength(0);
            temperaturesAffiches = new float[temperaturesActuelles.GetLength(0), temperaturesActuelles.GetLength(1)];

            // This works like a depth buffer. Each pixel starts with the image temperature and
            // index -1, and a shape point replaces it only when the shape's ZIndex is higher than
            // the one already stored.
            Emplacement[,] indexZ = new Emplacement[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    indexZ[y, x] = new Emplacement() { Index = -1, Temperature = temperaturesActuelles[y, x] };
                }
            }

            foreach (var forme in formes)
            {
                foreach (PointInt point in forme.ListePoint)
                {
                    PointInt pointInt = new PointInt(point.X, point.Y);
                    // Points at -1 lie outside the image and are skipped. When two shapes have
                    // equal ZIndex, the shape earlier in formes wins because the comparison is
                    // strict.
                    if ((pointInt.X != -1) && (pointInt.Y != -1) && (indexZ[pointInt.Y, pointInt.X].Index < forme.ZIndex))
                    {
                        indexZ[pointInt.Y, pointInt.X].Temperature = forme.TemperaturesActuelles[pointInt.Y, pointInt.X];
                        indexZ[pointInt.Y, pointInt.X].Index = forme.ZIndex;
                    }
                }
            }

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    temperaturesAffiches[y, x] = indexZ[y, x].Temperature;
                }
            }
        }

        /// <summary>
        /// Quand une forme est deplacé cette méthode calcule le nouveau tableau de température sans parcourir inutilement le tableau du dessus. 
        /// </summary>
        /// <param name="forme"></param>
        public void CalculTemperaturesAfficheFormeDragStarted(FormeModel forme)
        {
            int width = temperaturesActuelles.GetLength(1);
            int height = temperaturesActuelles.GetLength(0);

            // Writes the dragged shape's temperatures over its own points whatever their ZIndex.
            // Pixels outside its current point list are not touched.
            foreach (PointInt point in forme.ListePoint)
            {
                PointInt pointInt = new PointInt(point.X, point.Y);
                if ((pointInt.Y != -1) && (pointInt.X != -1))
                {
                    temperaturesAffiches[pointInt.Y, pointInt.X] = forme.TemperaturesActuelles[pointInt.Y, pointInt.X];
                }
            }
        }

        #region SERIALIZ DESERIALIZ
        [OnSerializing()]
        protected void PreSerialisation(StreamingContext context)
        {
            base.PreSerialisation(context);
            // BitmapSource is not serializable, so the screenshot is copied into a
            // System.Drawing.Bitmap field that is.
            SERIALIZ_screenshotImageInitialeNoirEtBlanc = Serialization.BitmapFromSource(screenshotImageInitialeNoirEtBlanc);
        }
        [OnDeserialized()]
        protected void PostDeSerialisation(StreamingContext context)
        {
            base.PostDeSerialisation(context);
            // A fresh Palette is created before RecalculerBitmap, which reads it.
            palettes = new Palette();
            RecalculerBitmap();
            screenshotImageInitialeNoirEtBlanc = Serialization.BitmapToBitmapSource(SERIALIZ_screenshotImageInitialeNoirEtBlanc);
        }
        #endregion
    }
}
