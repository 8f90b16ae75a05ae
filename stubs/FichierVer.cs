// Stand-in for Quatevia.Common.ePmsiInfo (the .ver signature file library, not served by any
// registry): only the members that src/Sauvegarde.cs calls.
using System.Collections.Generic;
using System.IO;

namespace Quatevia.Common.ePmsiInfo
{
    public class FichierVer
    {
        private readonly string[] entete;
        private readonly List<string> lignes = new List<string>();

        public FichierVer(string signatureDatim, string signatureApplication, string nomArchive)
        {
            entete = new string[] { signatureDatim, signatureApplication, nomArchive };
        }

        public void AjouterLigne(string cle, string valeur)
        {
            lignes.Add(cle + ";" + valeur);
        }

        /// <summary>
        /// Writes the three header values, one a line, then one KEY;value line per added line.
        /// </summary>
        public void Generer(FileInfo fichier)
        {
            List<string> contenu = new List<string>(entete);
            contenu.AddRange(lignes);
            File.WriteAllLines(fichier.FullName, contenu);
        }
    }
}
