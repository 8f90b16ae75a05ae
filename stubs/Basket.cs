// Stand-in for Quatevia.ePOP3 (the deposit library, not served by any registry): only the members
// that src/Moteur.cs calls.
using System.Collections.Generic;
using System.IO;

namespace Quatevia.ePOP3
{
    public class Basket
    {
        private readonly List<string> fichiers = new List<string>();

        public Basket(string nom)
        {
        }

        public void AddFile(string fichier)
        {
            fichiers.Add(fichier);
        }

        /// <summary>
        /// Copies each added file into the folder; a missing folder or file throws.
        /// </summary>
        public void Export(string repertoire)
        {
            foreach (string fichier in fichiers)
                File.Copy(fichier, Path.Combine(repertoire, new FileInfo(fichier).Name), true);
        }
    }
}
