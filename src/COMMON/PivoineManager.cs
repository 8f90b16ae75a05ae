using System.IO;

namespace Quatevia.PIVOINE.COMMON
{
    /// <summary>
    /// Gestionnaire de la base de données du pivoine (anonymisation et numéros temporaires)
    /// </summary>
    public class PivoineManager
    {
        /// <summary>
        /// Répertoire de travail dont le sous-répertoire bd contient la base
        /// </summary>
        public static string RepTrav;

        /// <summary>
        /// Pointe le gestionnaire sur RepTrav\bd\pivoine.s3db, créée vide si absente
        /// (un fichier vide est une base SQLite vide)
        /// </summary>
        public static void ReConfigure()
        {
            string repBd = RepTrav + "\\bd\\";
            if (!Directory.Exists(repBd))
            {
                Directory.CreateDirectory(repBd);
            }
            if (!File.Exists(repBd + "pivoine.s3db"))
            {
                File.Create(repBd + "pivoine.s3db").Close();
            }
        }
    }
}
