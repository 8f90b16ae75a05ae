// Stand-in for GestionArchivePop (the export archive library, not served by any registry):
// only the members that src/Export/Exportation.cs calls, zipping with System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GestionArchivePop
{
    public class ePOPArchive
    {
        private readonly List<string> fichiers = new List<string>();

        public string Finess { get; set; }
        public string Annee { get; set; }
        public string Periode { get; set; }
        public string ArchiveFilePath { get; set; }
        public string ApplicationCible { get; set; }
        public string ChampPMSI { get; set; }
        public string Statut { get; set; }
        public string TypeArchive { get; set; }
        public string ApplicationGeneratrice { get; set; }
        public string SignatureApplicationGeneratrice { get; set; }
        public string NbPartiesArchive { get; set; }
        public string NumeroArchive { get; set; }
        public string DatafileName { get; set; }
        public string RepertoireTemporaire { get; set; }
        public string ArchiveID { get; set; }

        public void ajoutFichier(string fichier)
        {
            fichiers.Add(fichier);
        }

        /// <summary>
        /// Zips the added files into RepertoireTemporaire + DatafileName, then writes ArchiveFilePath
        /// holding that data file and an entry with a Name=value line for each property set.
        /// </summary>
        /// <returns>false when an added file is missing</returns>
        public bool construitArchive()
        {
            foreach (string fichier in fichiers)
            {
                if (!File.Exists(fichier))
                    return false;
            }
            string fichierData = RepertoireTemporaire + DatafileName;
            Zip.Ecrire(fichierData, fichiers);

            StringBuilder entete = new StringBuilder();
            foreach (var propriete in GetType().GetProperties())
            {
                object valeur = propriete.GetValue(this);
                if (valeur != null)
                    entete.AppendLine(propriete.Name + "=" + valeur);
            }
            using (ZipArchive zip = Zip.Creer(ArchiveFilePath))
            {
                zip.CreateEntryFromFile(fichierData, DatafileName);
                using (StreamWriter sw = new StreamWriter(zip.CreateEntry("archive.txt").Open()))
                    sw.Write(entete.ToString());
            }
            return true;
        }
    }

    /// <summary>
    /// Zip writing shared by the stand-ins.
    /// </summary>
    internal static class Zip
    {
        public static ZipArchive Creer(string nomZip)
        {
            return new ZipArchive(new FileStream(nomZip, FileMode.Create), ZipArchiveMode.Create);
        }

        public static void Ecrire(string nomZip, IEnumerable<string> fichiers)
        {
            using (ZipArchive zip = Creer(nomZip))
            {
                foreach (string fichier in fichiers)
                    zip.CreateEntryFromFile(fichier, new FileInfo(fichier).Name);
            }
        }
    }
}
