/*
 * Translates both ways between the CommandKey values and the request paths sent to the camera for
 * Wi-Fi streaming. ERROR is the fallback in each direction. Each other key maps to its own
 * distinct path and back, so StringToCommand(CommandToString(k)) returns k for every key. For
 * ERROR the path is an empty string, which maps back to ERROR.
 */
namespace WeldaTix.Model.Streaming
{
    internal class CommandsStreaming
    {
        /// <summary>
        /// Enumération des commandes utiles pour le Streaming Wifi. Chaque commande permet d'interroger la caméra pour un mode de fonctionnement précis.
        /// </summary>
        /// 
        public enum CommandKey
        {
            /// <summary>
            /// Fallback member: StringToCommand returns it for any unrecognised path, and
            /// CommandToString turns it into an empty string.
            /// </summary>
            ERROR,
            IDENT,
            INFO,
            OUVERTURE_VIDEO,
            DATABASE,
            IMAGE,
            FERMETURE_VIDEO
        }
        public static CommandKey StringToCommand ( string command )
        {
            CommandKey resultat = CommandKey.ERROR;
            // Matching is exact and case-sensitive on the whole string, query part included. A
            // null command falls to the default branch and gives ERROR.
            switch (command) 
            { 
                case "/ident":
                    resultat = CommandKey.IDENT;
                    break;
                case "/info":
                    resultat = CommandKey.INFO;
                    break;
                case "/video?N=3&vidRecordDest=1&vidRecordType=0&vidRecordState=3": // Lancement de l'enregistrement d'une vidéo temporaire
                    resultat = CommandKey.OUVERTURE_VIDEO;
                    break;
                case "/database":
                    resultat = CommandKey.DATABASE;
                    break;
                case "/image":
                    resultat = CommandKey.IMAGE;
                    break;
                // Same request as the opening video path except that vidRecordState is 2 instead
                // of 3. That single character is all that separates FERMETURE_VIDEO from
                // OUVERTURE_VIDEO.
                case "/video?N=3&vidRecordDest=1&vidRecordType=0&vidRecordState=2":
                    resultat = CommandKey.FERMETURE_VIDEO;
                    break;
                default:
                    resultat = CommandKey.ERROR;
                    break;
            }
            return resultat;
        }
        public static string CommandToString ( CommandKey command )
        {
            string resultat;
            switch(command)
            {
                case CommandKey.IDENT:
                    resultat = "/ident";
                    break;
                case CommandKey.INFO:
                    resultat = "/info";
                    break;
                case CommandKey.OUVERTURE_VIDEO:
                    resultat = "/video?N=3&vidRecordDest=1&vidRecordType=0&vidRecordState=3";
                    break;
                case CommandKey.DATABASE:
                    resultat = "/database";
                    break; 
                case CommandKey.IMAGE:
                    resultat = "/image";
                    break;
                case CommandKey.FERMETURE_VIDEO:
                    resultat = "/video?N=3&vidRecordDest=1&vidRecordType=0&vidRecordState=2";
                    break; 
                default :
                    resultat = "";
                    break;
            }
            return resultat;
        }
    }
}
