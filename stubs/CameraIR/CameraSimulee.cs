// Stand-in for the IR camera of the live stream (a device, written from StreamingClient's calls): a UDP
// service that answers the stream commands with replies of the exact sizes the client expects, with an
// identity, an info block and a database of its own, and frames it computes (a synthetic thermal scene).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CameraIR
{
    /// <summary>
    /// Answers, from its socket bound to the camera port, each command datagram "//" + address + path:
    /// /ident (identity, last byte 0), /video?...=3 and /video?...=2 (2 bytes), /info (2 + 178 bytes),
    /// /database (2 + 3500 bytes), /image (5 datagrams "1".."5" + 1 byte + data: 4 × 63998 and 55336
    /// bytes, a 128-byte frame header then 320 × 240 float32 °C). Other datagrams get no answer.
    /// </summary>
    public sealed class CameraSimulee : IDisposable
    {
        public const int PortCamera = 50010;
        public const int Largeur = 320;
        public const int Hauteur = 240;
        public const int TailleEnteteImage = 128;
        public const int TailleImage = TailleEnteteImage + 4 * Largeur * Hauteur;
        private const int TailleInfo = 178;
        private const int TailleDatabase = 3500;
        private const int TaillePaquet = 64000;
        private const int NombrePaquets = 5;
        private const string Identite = "CA1958-SIM";
        private const string NumeroSerie = "SENSSN_000042";

        private readonly UdpClient _socket;
        private readonly Thread _ecoute;
        private int _acqNb;

        /// <summary>Pause between the datagrams of one image, so that the receiver's buffer keeps up.</summary>
        public int PauseEntrePaquets { get; set; } = 20;

        public CameraSimulee(string adresse = "127.0.0.1", int port = PortCamera)
        {
            _socket = new UdpClient(new IPEndPoint(IPAddress.Parse(adresse), port));
            _ecoute = new Thread(Ecouter) { IsBackground = true, Name = "CameraIR" };
        }

        public IPEndPoint Adresse => (IPEndPoint)_socket.Client.LocalEndPoint;

        public void Demarrer()
        {
            _ecoute.Start();
        }

        public void Dispose()
        {
            _socket.Close();
        }

        private void Ecouter()
        {
            while (true)
            {
                IPEndPoint client = null;
                byte[] commande;
                try
                {
                    commande = _socket.Receive(ref client);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    Repondre(Chemin(Encoding.ASCII.GetString(commande)), client);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        /// <summary>"//127.0.0.1/info" → "/info".</summary>
        private static string Chemin(string commande)
        {
            if (!commande.StartsWith("//"))
            {
                return commande;
            }
            int debut = commande.IndexOf('/', 2);
            return debut < 0 ? "" : commande.Substring(debut);
        }

        private void Repondre(string chemin, IPEndPoint client)
        {
            switch (chemin)
            {
                case "/ident":
                    Envoyer(Encoding.ASCII.GetBytes(Identite + "\0"), client);
                    break;
                case "/video?N=3&vidRecordDest=1&vidRecordType=0&vidRecordState=3":
                case "/video?N=3&vidRecordDest=1&vidRecordType=0&vidRecordState=2":
                    Envoyer(new byte[2], client);
                    break;
                case "/info":
                    Envoyer(AvecEnteteDeuxOctets(Info()), client);
                    break;
                case "/database":
                    Envoyer(AvecEnteteDeuxOctets(Database(DateTime.UtcNow)), client);
                    break;
                case "/image":
                    EnvoyerImage(Image(Interlocked.Increment(ref _acqNb)), client);
                    break;
            }
        }

        private void Envoyer(byte[] datagramme, IPEndPoint client)
        {
            _socket.Send(datagramme, datagramme.Length, client);
        }

        private void EnvoyerImage(byte[] image, IPEndPoint client)
        {
            int lu = 0;
            for (int numero = 1; numero <= NombrePaquets; numero++)
            {
                byte[] entete = Encoding.ASCII.GetBytes(numero.ToString() + "-");
                int taille = numero < NombrePaquets ? TaillePaquet - entete.Length : image.Length - lu;
                byte[] paquet = new byte[entete.Length + taille];
                entete.CopyTo(paquet, 0);
                Array.Copy(image, lu, paquet, entete.Length, taille);
                lu += taille;
                if (numero > 1)
                {
                    Thread.Sleep(PauseEntrePaquets);
                }
                Envoyer(paquet, client);
            }
        }

        private static byte[] AvecEnteteDeuxOctets(byte[] bloc)
        {
            byte[] reponse = new byte[bloc.Length + 2];
            bloc.CopyTo(reponse, 2);
            return reponse;
        }

        /// <summary>inFO: "IDENT_" + name, "SENSSN_" + number, each ended by 0, padded with 0.</summary>
        public static byte[] Info()
        {
            byte[] info = new byte[TailleInfo];
            Encoding.ASCII.GetBytes("IDENT_" + Identite + "\0" + NumeroSerie + "\0").CopyTo(info, 0);
            return info;
        }

        /// <summary>
        /// Camera database (3500 bytes, little-endian): date, no isotherm, ambient conditions (reflected and
        /// atmospheric 20 °C, 1.0 m, emissivity 0.95, 50 % humidity, window transmittance 1), palette,
        /// no Bluetooth; u32 at 0 = ~(sum of the bytes from 4 to the end).
        /// </summary>
        public static byte[] Database(DateTime date)
        {
            byte[] d = new byte[TailleDatabase];
            Ecrire(d, 24, (int)(date - new DateTime(1970, 1, 1)).TotalSeconds);
            Ecrire(d, 356, 20f);
            Ecrire(d, 360, 20f);
            EcrireU16(d, 364, 10);
            EcrireU16(d, 366, 95);
            d[374] = 0;
            d[375] = 50;
            EcrireU16(d, 376, 100);
            Ecrire(d, 1940, 1);
            EcrireU16(d, 2006, 100);
            EcrireU16(d, 2038, 0);
            uint somme = 0;
            for (int i = 4; i < d.Length; i++)
            {
                somme += d[i];
            }
            Ecrire(d, 0, (int)~somme);
            return d;
        }

        /// <summary>
        /// Frame number acqNb: a wall from 18 °C (top) to 24 °C (bottom), a warm pipe across it at 31 °C,
        /// and a hot spot of 65 °C whose centre goes round the picture as acqNb grows. The header gives
        /// acqNb, the size, a distance of 1.0 m and the row-major indexes of the coldest and hottest pixels.
        /// </summary>
        public static byte[] Image(int acqNb)
        {
            byte[] image = new byte[TailleImage];
            double angle = acqNb * 0.05;
            double cx = Largeur / 2 + Largeur / 4 * Math.Cos(angle);
            double cy = Hauteur / 2 + Hauteur / 4 * Math.Sin(angle);
            int idMin = 0, idMax = 0;
            float min = float.MaxValue, max = float.MinValue;
            for (int y = 0; y < Hauteur; y++)
            {
                for (int x = 0; x < Largeur; x++)
                {
                    double t = 18 + 6.0 * y / (Hauteur - 1);
                    double tuyau = Math.Abs(y - 150) / 6.0;
                    t += 13 * Math.Exp(-tuyau * tuyau);
                    double d2 = ((x - cx) * (x - cx) + (y - cy) * (y - cy)) / 200.0;
                    t += (65 - t) * Math.Exp(-d2);
                    float valeur = (float)t;
                    int id = y * Largeur + x;
                    Ecrire(image, TailleEnteteImage + 4 * id, valeur);
                    if (valeur < min) { min = valeur; idMin = id; }
                    if (valeur > max) { max = valeur; idMax = id; }
                }
            }
            Ecrire(image, 0, acqNb);
            EcrireU16(image, 4, Hauteur);
            EcrireU16(image, 6, Largeur);
            Ecrire(image, 36, 1.0f);
            Ecrire(image, 108, idMin);
            Ecrire(image, 112, idMax);
            return image;
        }

        private static void Ecrire(byte[] t, int offset, int valeur)
        {
            BitConverter.GetBytes(valeur).CopyTo(t, offset);
        }

        private static void Ecrire(byte[] t, int offset, float valeur)
        {
            BitConverter.GetBytes(valeur).CopyTo(t, offset);
        }

        private static void EcrireU16(byte[] t, int offset, int valeur)
        {
            t[offset] = (byte)valeur;
            t[offset + 1] = (byte)(valeur >> 8);
        }
    }
}
