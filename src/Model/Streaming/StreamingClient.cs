using System;
using System.Collections.Generic;
using WeldaTix.Model.Streaming;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Threading;
using System.Net.NetworkInformation;
using WeldaTix.Model.Video.Chunk;
using WeldaTix.Model.Images;
using WeldaTix.Model.Formes;
using System.Resources;
using System.Reflection;
using WeldaTix.Model.Images.Chunk;

namespace WeldaTix.Model.Streaming
{
    /// <summary>
    /// Holds one UDP session with the camera: OpenFlux must run first, since it fills _database,
    /// _chunkInFO and the physical values the temperature properties and getImage read.
    /// </summary>
    [Serializable]
    class StreamingClient : IMaterielModel
    {


        public ImageStreamingIR LastImage { get => _lastImage; set => _lastImage = value; }

        public byte[] LastImageByte { get => _lastImageByte; }
        public IPAddress IpServerAddress { get => _ipServerAddress; }
        public byte[] DatabaseByte { get => _databaseByte;}
        public byte[] ChunkInFOByte { get => _chunkInFOByte;}
        public int NbErrorImage { get => _nbErrorImage;}


        public float TempMin
        {
            get
            {
                // Throws if no image has been received yet, because _lastImage is null until
                // getImage succeeds.
                float tempMin = _lastImage.TempMin;
                float tempMinCalculate = 0;
                // On calcule la température directement avec le chunk ou en PT100. 
                GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles, ref tempMin, ref tempMinCalculate);
                return tempMinCalculate;
            }
        }
       
        public float TempMax
        {
            get
            {
                float tempMax = _lastImage.TempMax;
                float tempMaxCalculate = 0;
                // On calcule la température directement avec le chunk ou en PT100. 
                GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles, ref tempMax, ref tempMaxCalculate);
                return tempMaxCalculate;
            }
        }

        public float TempMoy
        {
            get
            {
                float tempMoy = _lastImage.TempMoy;
                float tempMoyCalculate = 0;
                // On calcule la température directement avec le chunk ou en PT100. 
                GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles, ref tempMoy, ref tempMoyCalculate);
                return tempMoyCalculate;
            }
        }


        public PaletteInfo PaletteInformations { get => _paletteInformations; set => _paletteInformations = value; }
        public bool StreamingModeIsOn { get => _streamingModeIsOn; }
        public bool ConnectionEstablished { get => _connectionEstablished; set => _connectionEstablished = value; }
        public GrandeursPhysiques GrandeursPhysiquesActuelles { get => _grandeursPhysiquesActuelles; set => _grandeursPhysiquesActuelles = value; }
        public InformationsCampagne InformationsDeCampagne { get => _informationsCampagne; }
        public string Nom { get => _nom; set => _nom = value; }
        public List<FormeModel> Formes { get => _formes; }
        public int NbPoint { get => _nbPoint; set => _nbPoint = value; }


        private const string IP_SERVER_ADDRESS = "127.0.0.1";
        private const int IP_SERVER_PORT_NUMBER = 50010;
        private const int MAX_TIMEOUT = 2000;
        /// <summary>
        /// Once the flux is open, reads and sends give up after 100 ms instead of 2000 ms, so one
        /// missing image packet does not stall the stream.
        /// </summary>
        private const int MAX_TIMEOUT_IMAGE_MILLISECOND = 100;
        /// <summary>
        /// Each image packet carries its number plus one separator byte, so packet 1 holds 64000 -
        /// 2 = 63998 data bytes.
        /// </summary>
        private const int MAX_SIZE_UDP_MESSAGE = 64000;
        /// <summary>
        /// Full image size; the last packet carries whatever the first four do not.
        /// </summary>
        public const int TAILLE_IMAGE_OCTETS = 307328;
        private const int NOMBRE_PAQUET_IMAGE = 5;
        private int _maxDurationBeforeTimeout;
        private IPAddress _ipServerAddress;
        private int _ipServerPortNumber;
        private UdpClient _udpClient;
        private IPEndPoint _epServer;
        private ChunkDataVideo _database;
        private ChunkInfo _chunkInFO;
        private byte[] _databaseByte;
        private byte[] _chunkInFOByte;
        private List<FormeModel> _formes = new List<FormeModel>();
        private ResourceManager _rmReleve = new ResourceManager("WeldaTix.Ressources.StringsReleve", Assembly.GetExecutingAssembly());
        private GrandeursPhysiques _grandeursPhysiquesActuelles;

        private ImageStreamingIR _lastImage;
        private byte[] _lastImageByte;
        private InformationsCampagne _informationsCampagne;
        private string _nom;
        private int _nbPoint;
 

        private byte[][] _chunkImageIR;
        private int _nbErrorImage;
        /// <summary>
        /// A one-byte array marks an empty socket buffer; receivePacket tests for that length.
        /// </summary>
        private byte[] _bufferSocket;
        private int _bufferSocketOffset;
        private PaletteInfo _paletteInformations;
        private bool _streamingModeIsOn;
        private bool _connectionEstablished;

        public StreamingClient(Images.Palette palettes) 
        // Dans le modèle dépendant de l'image on ne peut pas appeler les couleurs locales comme ça.
        {
            _ipServerAddress = IPAddress.Parse(IP_SERVER_ADDRESS);
            _ipServerPortNumber = IP_SERVER_PORT_NUMBER;

            initClient();
            _paletteInformations = new PaletteInfo() { palettes = palettes };
        }


        /// <summary>
        /// Resets the connection state and resizes the image chunks; it is also called after each
        /// disconnect.
        /// </summary>
        public void initClient() 
            
        {
            _connectionEstablished = false;
            _maxDurationBeforeTimeout = MAX_TIMEOUT;
            _streamingModeIsOn = false;
            _lastImage = null;

            _lastImageByte = new byte[TAILLE_IMAGE_OCTETS];
            _bufferSocketOffset = 0;
            _bufferSocket = new byte[1];


            int size = 0;
            int sizeData = 0;
            int tmp = 0;

            _chunkImageIR = new byte[NOMBRE_PAQUET_IMAGE][]; // Chunks image

            // Les n-1 premiers paquets sont equivalent au paquet MAX_SIZE_UDP_MESSAGE
            for (size = 0; size < (_chunkImageIR.Length - 1); size++)
            {
                tmp = size + 1;
                // With 5 packets, packets 1 to 4 get 63998 bytes each (one-digit number plus
                // separator), 255992 in all.
                _chunkImageIR[size] = new byte[MAX_SIZE_UDP_MESSAGE - ((tmp.ToString().Length) + 1)];

                // Mettre à 0 toute la chunk contenant les données.
                for (int j = 0; j < _chunkImageIR[size].Length; j++)
                {
                    _chunkImageIR[size][j] = 0;
                }
                sizeData = sizeData + _chunkImageIR[size].Length;
            }

            // The last packet gets the rest: 307328 - 255992 = 55336 bytes.
            sizeData = TAILLE_IMAGE_OCTETS - sizeData;
            _chunkImageIR[size] = new byte[sizeData];
            for (int i = 0; i < _chunkImageIR[size].Length; i++)
            {
                _chunkImageIR[size][i] = 0;
            }
        }

        /// <summary>
        /// Méthode qui établie le lien entre la camera et le PC sans gestion d'erreur. Dans l'idéal il faudrait faire un try except dans la méthode appelante.
        /// </summary>
        public void OpenFlux()
        {
            // Order matters: identify before switching to video, then read info and database
            // before building the physical values and the palette from them.
            connexionServeur();

            if (!identificationCamera())
            {
                throw new Exception(_rmReleve.GetString("ConnexionSurAppareilInconnu"));
            }

            switchStreamingMode();
            infoCamera();
            getDatabase();

            if (_chunkInFOByte == null || _databaseByte == null)
            {
                throw new Exception(_rmReleve.GetString("ConnexionPerdueAvecLaCamera"));
            }
            // Both chunks are known to be non-null here because of the check above.
            _informationsCampagne = new InformationsCampagne(_database.AcqDateTime, _chunkInFO.IDENT_);
            _grandeursPhysiquesActuelles = new GrandeursPhysiques(_database);
            AssocierPaletteVideo();

            // Short timeouts are set only after the large setup replies arrive, since those need
            // the longer 2000 ms wait.
            _maxDurationBeforeTimeout = MAX_TIMEOUT_IMAGE_MILLISECOND;
            _udpClient.Client.SendTimeout = MAX_TIMEOUT_IMAGE_MILLISECOND;
            _udpClient.Client.ReceiveTimeout = MAX_TIMEOUT_IMAGE_MILLISECOND;

        }

        private void AssocierPaletteVideo()
        {
            // The isotherm band runs from CursIsoRef minus CursIsoWidth to CursIsoRef plus
            // CursIsoWidth; a width of 2 around 30 gives 28 to 32.
            _paletteInformations.isothermeMax = _database.CursIsoRef + _database.CursIsoWidth;
            _paletteInformations.isothermeMin = _database.CursIsoRef - _database.CursIsoWidth;
            _paletteInformations.isothermeColor = new Images.Couleur() { A = System.Windows.Media.Colors.White.A, R = System.Windows.Media.Colors.White.R, G = System.Windows.Media.Colors.White.G, B = System.Windows.Media.Colors.White.B };
            _paletteInformations.isothermeOpacity = 255;
            ChangerPaletteStreaming(_database.DispPaletteType);
        }

        public void ChangerPaletteStreaming(e_Palette palette)
        {
            _paletteInformations.paletteCouleur = palette;
            _paletteInformations.paletteUtilise = _paletteInformations.palettes.GetCouleursFromPalette(palette);
        }
        /// <summary>
        /// Méthode qui deconnecte la camera avec le PC
        /// </summary>
        public void CloseFlux()
        {
            // The mode only toggles, so this closes video only while it is on; called when it is
            // off, it would open it instead.
            switchStreamingMode(); // ferme le mode vidéo
            deconnexionServeur();
        }



        #region MethodClient
        /// <summary>
        /// Permet de se connecter au serveur. 
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        private void connexionServeur()
        {
            if (!isServerPingable())
            {
                throw new Exception(_rmReleve.GetString("CameraInjoignablePing"));
            }

            this._udpClient = new UdpClient();
            // Large enough to hold one full image (307328 bytes) in the socket buffer.
            this._udpClient.Client.ReceiveBufferSize = 308000;
            this._udpClient.Client.ReceiveTimeout = MAX_TIMEOUT;
            this._udpClient.DontFragment = false;
        }

        /// <summary>
        /// Permet de se deconnecter du serveur.
        /// </summary>
        private void deconnexionServeur()
        {

            _udpClient.Close();
            initClient();
        }


        /// <summary>
        /// Permet de vérifier que le serveur soit joignable via un ping.
        /// </summary>
        /// <returns>Retourne vrai si le serveur repond au ping, faux sinon</returns>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        private bool isServerPingable()
        {
            Ping ping = new Ping();
            // Ping waits up to 1000 ms; an unreachable address throws out of connexionServeur
            // before any socket is made.
            PingReply reply = ping.Send(_ipServerAddress, 1000); // Si le ping ne passe pas, une exception est lancé au bout d'une seconde (timeout)
            if (reply != null)
            {
                if (reply.Status.Equals(IPStatus.Success))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Inverse l'état du mode video. (Ouvre si fermé, et ferme si ouvert.)
        /// </summary>
        /// <returns>Vrai si l'on passe dans le mode video, false sinon.</returns>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        public bool switchStreamingMode()
        {
            // On effectue un switch. Si le streaming est allumé on l'éteind et inversement.
            if (_streamingModeIsOn)
            {
                // On ferme le mode streaming.
                this.sendMessage(CommandsStreaming.CommandToString(CommandsStreaming.CommandKey.FERMETURE_VIDEO));

                _streamingModeIsOn = false;
            }
            else
            {
                // On ouvre le mode streaming.
                this.sendMessage(CommandsStreaming.CommandToString(CommandsStreaming.CommandKey.OUVERTURE_VIDEO));

                _streamingModeIsOn = true;
            }

            // Réponse de la caméra vis à vis de la requête precédente.
            byte[] bufferConfirmation = new byte[2];
            // The 2-byte acknowledgement is read even though its content is not checked, so it is
            // not taken later as part of the next reply.
            this.receivePacket(ref bufferConfirmation);
            return _streamingModeIsOn;
        }


        /// <summary>
        /// Méthode qui demande au serveur qui il est, pour s'assurer que l'on est bien en communication avec la bonne camera.
        /// </summary>
        /// <returns>Retourne vrai si l'on envoie la bonne requête, false sinon</returns>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        private bool identificationCamera()
        {
            this.sendMessage(CommandsStreaming.CommandToString(CommandsStreaming.CommandKey.IDENT));

            // Waits up to MAX_TIMEOUT, set on the socket in connexionServeur; _epServer must be set
            // through setIpAddress first.
            byte[] bufferIdent = _udpClient.Receive(ref _epServer);

            // The last received byte is left out of the decoded identity; an empty reply makes the
            // length -1 and throws.
            string idenServeur = Encoding.ASCII.GetString(bufferIdent, 0, bufferIdent.Length - 1);

            if (Regex.IsMatch(idenServeur, "(1958|NONAME)"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Méthode qui permet d'obtenir les informations de la camera.
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        private void infoCamera()
        {
            byte[] bufferInfo = new byte[178];
            // The reply has 2 header bytes before the 178 info bytes, which are copied out past
            // them.
            byte[] bufferConfirmationInfo = new byte[bufferInfo.Length + 2];

            this.sendMessage(CommandsStreaming.CommandToString(CommandsStreaming.CommandKey.INFO));
            if (this.receivePacket(ref bufferConfirmationInfo))
            {
                Array.Copy(bufferConfirmationInfo, 2, bufferInfo, 0, bufferInfo.Length);
                _chunkInFO = new ChunkInfo(bufferInfo, 0, bufferInfo.Length, true);
                _chunkInFOByte = bufferInfo;

            }
            else
            {
                _chunkInFO = null;
                _chunkInFOByte = null;
            }

        }

        /// <summary>
        /// Méthode agissant sur le serveur, permet de récupérer les paramètre de la campagne d'acquisition en cours côté camera.
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        private void getDatabase()
        {
            byte[] bufferDatabase = new byte[3500]; // Valeur magique
            // Same layout: 2 header bytes, then the 3500 database bytes.
            byte[] bufferConfirmationDatabase = new byte[bufferDatabase.Length + 2];

            this.sendMessage(CommandsStreaming.CommandToString(CommandsStreaming.CommandKey.DATABASE));

            if (this.receivePacket(ref bufferConfirmationDatabase))
            {
                Array.Copy(bufferConfirmationDatabase, 2, bufferDatabase, 0, bufferDatabase.Length);
                _database = new ChunkDataVideo(bufferDatabase, 0, bufferDatabase.Length);
                _databaseByte = bufferDatabase;
            }
            else
            {
                _database = null;
                _databaseByte = null;
            }

        }


        /// <summary>
        /// Méthode qui récupère une image avec 5 requêtes serveurs. 
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        public bool getImage()
        {

            byte[] newImage = new byte[TAILLE_IMAGE_OCTETS];

            int headerSize = 2;
            int sizeForArray = 0;

            _nbErrorImage = 0;

            // Envoi de la requête côté serveur (68 -> getImage())
            this.sendMessage(CommandsStreaming.CommandToString(CommandsStreaming.CommandKey.IMAGE));

            // Boucle pour récupérer les paquets.
            // On le fait NOMBRE_PAQUET_IMAGE fois pour obtenir une chunk complète.
            for (int i = 1; i <= _chunkImageIR.Length; i++)
            {

                // The header is the packet number as text plus one byte, e.g. packet 3 gives 2
                // bytes; the number is compared before the data is accepted.
                headerSize = (i.ToString().Length) + 1; // convertis le chiffre (ou le nombre total des paquets) en chaîne de caractère + 1 pour identifier que l'on récupère bien le bon paquet.

                byte[] bufferConfirmationImgPart = new byte[_chunkImageIR[i - 1].Length + headerSize];

                // On recette le paquet n-x en provenance du serveur.
                if (this.receivePacket(ref bufferConfirmationImgPart))
                {

                    // Vérification du context. (identifiant != ident paquet ? rejet : on prend le paquet.)
                    if (Encoding.ASCII.GetString(bufferConfirmationImgPart, 0, headerSize - 1).Equals((i).ToString()))
                    {
                        Array.Copy(bufferConfirmationImgPart, headerSize, _chunkImageIR[i - 1], 0, (bufferConfirmationImgPart.Length - (headerSize)));

                    }
                    else
                    {
                        // Le numéro de packet n'est pas le bon.
                        _nbErrorImage += 1;
                    }


                }
                else
                {
                    // Si la requête n'a pas abouti on compte une erreur.
                    _nbErrorImage += 1;
                }

                // A packet that failed or came with the wrong number still adds its previous
                // buffer content, so that part of the image repeats an older frame.
                Array.Copy(_chunkImageIR[i - 1], 0, newImage, sizeForArray, _chunkImageIR[i - 1].Length);
                sizeForArray += _chunkImageIR[i - 1].Length;
            }


            // The image is rejected only when all 5 packets failed; fewer errors still produce an
            // image.
            if (_nbErrorImage >= NOMBRE_PAQUET_IMAGE)
            {
                // L'image est corrompue.
                return false;
            }


            try
            {
                // An image that cannot be decoded leaves the last good image and bytes in place.
                ImageStreamingIR newImageStreaming = new ImageStreamingIR(newImage, ref _database, ref _paletteInformations);

                _lastImage = newImageStreaming;

                _lastImageByte = newImage;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Méthode d'envoie des messages sur le UDP
        /// </summary>
        /// <param name="message">la commande à envoyer au serveur</param>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        private void sendMessage(string message)
        {
            // Concaténation de l'ip en-tête de la commande
            byte[] data = Encoding.ASCII.GetBytes("//" + _ipServerAddress + message);

            // Commands are ASCII text of "//", the server address and the command.
            _udpClient.Send(data, data.Length, _epServer);
        }

        /// <summary>
        /// Réceptionne un "paquet" sur le UDP
        /// </summary>
        /// <param name="data">La taille fixe du packet à recevoir</param>
        /// <returns>true si on a reçu la quantité de données attendue. false sinon</returns>
        /// <exception cref="Exception"></exception>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="SocketException"></exception>
        private bool receivePacket(ref byte[] data)
        {
            // bufferSocketOffset offset des datas déjà lues
            // bufferSocket buffet contenant ce qu'il reste à lire
            try
            {
                int cnt = 0;
                int size;
                DateTime start = DateTime.Now;

                while (cnt < data.Length)
                {
                    // Dans le cas ou on a pas encore tout lu ou qu'on arrive à la fin du tampon.
                    // On vérifie que le buffer soit vide (Fin de la lecture)
                    if (_bufferSocketOffset >= _bufferSocket.Length - 1)
                    {
                        // On attend des données en provenance du serveur.
                        if (_udpClient.Client.Poll(_maxDurationBeforeTimeout * 1000, SelectMode.SelectRead))
                        {

                            // On a reçu quelque chose mais on est potentiellement en train de recevoir des datas (streaming) et on effectue une lecture.
                            if (_udpClient.Available > 0 || (_udpClient.Available == 0 && _bufferSocket.Length != 1))
                            {
                                // On recupère toutes les datas servant au streaming
                                _bufferSocket = _udpClient.Receive(ref _epServer);
                                _bufferSocketOffset = 0;
                            }
                            else
                            {
                                // Notre buffer ne contient plus rien et socket ne contient plus de bufferSocket
                                _bufferSocket = new byte[1];
                                _bufferSocketOffset = 1;
                            }
                        }
                        else
                        {
                            _bufferSocket = new byte[1];
                            _bufferSocketOffset = 1;
                        }

                    }

                    size = _bufferSocket.Length - _bufferSocketOffset;

                    if (size == 0)
                    {
                        // With no data, the loop tries again until the timeout has gone by since
                        // the last bytes arrived.
                        if ((DateTime.Now - start).TotalMilliseconds >= _maxDurationBeforeTimeout)
                        {
                            _bufferSocketOffset += data.Length - cnt > size ? data.Length - cnt : size;
                            return false;
                        }
                        continue;
                    }

                    // On lis tout le buffer
                    int copied = Math.Min(data.Length - cnt, size);
                    Array.Copy(_bufferSocket, _bufferSocketOffset, data, cnt, copied);

                    // Il va falloir l'aligner pour la fin.
                    cnt += copied;
                    _bufferSocketOffset += copied;
                    start = DateTime.Now;

                }
            }
            catch
            {
                // Socket errors and timeouts are both reported as false, never thrown.
                return false; // Timeout.
            }


            return true;
        }


        #endregion


        #region Setter

        /// <summary>
        /// Permet de changer l'adresse du serveur à contacter.
        /// </summary>
        /// <param name="ipAddr1">le premier nombre représentant réprésente l'adresse ip</param>
        /// <param name="ipAddr2">le second nombre représentant réprésente l'adresse ip</param>
        /// <param name="ipAddr3">le troisieme nombre représentant réprésente l'adresse ip</param>
        /// <param name="ipAddr4">le quatrieme nombre représentant réprésente l'adresse ip</param>
        /// <returns>vrai si l'assignation se réalise sinon faux</returns>
        public bool setIpAddress(int ipAddr1, int ipAddr2, int ipAddr3, int ipAddr4)
        {
            // Test de validité de l'adresse ip.
            if (!IsValidIpAddress(ipAddr1, ipAddr2, ipAddr3, ipAddr4))
            {
                return false;
            }

            string ipAddress = string.Format("{0}.{1}.{2}.{3}", ipAddr1, ipAddr2, ipAddr3, ipAddr4);

            return setIpAddress(ipAddress);
        }
        /// <summary>
        /// Permet de changer l'adresse du serveur à contacter.
        /// </summary>
        /// <param name="ipAddress">une chaine de caractère représentant l'adresse ip ex : '1.4.5.6'</param>
        /// <returns>vrai si l'assignation se réalise sinon faux.</returns>
        public bool setIpAddress(string ipAddress)
        {
            try
            {
                // Sets both the address and the endpoint that every send and receive uses.
                _ipServerAddress = IPAddress.Parse(ipAddress);
                _epServer = new IPEndPoint(_ipServerAddress, _ipServerPortNumber);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion



        #region Verification
        /// <summary>
        ///  Méthode qui teste si l'ip en parametre est bien une vraie ip. 
        /// </summary>
        /// <param name="ipAddr1">Le premier nombre de l'ip</param>
        /// <param name="ipAddr2">Le second nombre de l'ip</param>
        /// <param name="ipAddr3">Le troisième nombre de l'ip</param>
        /// <param name="ipAddr4">Le quatrième nombre de l'ip</param>
        /// <returns>Retourne vrai ou faux selon le teste</returns>
        public bool IsValidIpAddress(int? ipAddr1, int? ipAddr2, int? ipAddr3, int? ipAddr4)
        {
            if (ipAddr1 == null || ipAddr2 == null || ipAddr3 == null || ipAddr4 == null)
            {
                return false;
            }

            // On définit les cas d'erreur que l'on ne souhaite pas que l'on envoi dans la tête de message.
            if (ipAddr1 > 255 || ipAddr2 > 255 || ipAddr3 > 255 || ipAddr4 > 255)
            {
                return false;
            }

            if (ipAddr1 < 0 || ipAddr2 < 0 || ipAddr3 < 0 || ipAddr4 < 0)
            {
                return false;
            }

            if (ipAddr1 == 0 && ipAddr2 == 0 && ipAddr3 == 0 && ipAddr4 == 0)
            {
                return false;
            }

            if (ipAddr1 == 255 && ipAddr2 == 255 && ipAddr3 == 255 && ipAddr4 == 255)
            {
                return false;
            }

            // Si l'on arrive ici alors l'ip est celle d'un serveur.
            return true;
        }
        #endregion

    }

}
