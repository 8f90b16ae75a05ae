// Stand-in for QuateviaZipNetLib (the zip library, not served by any registry): only the members
// that src/Sauvegarde.cs calls.
using System.IO;

namespace QUATEVIA.API.PP.Commun.Utils
{
    public class QuateviaZipNetLib
    {
        public string FolderToZip { get; set; }
        public string ZipFileName { get; set; }

        /// <summary>
        /// Zips the files of FolderToZip into ZipFileName.
        /// </summary>
        public void ZipFolder()
        {
            GestionArchivePop.Zip.Ecrire(ZipFileName, Directory.GetFiles(FolderToZip));
        }
    }
}
