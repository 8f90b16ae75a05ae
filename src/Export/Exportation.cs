/*
 * Packages the processing results into the export archive. The ePOPArchive is created once with
 * the object, so files queued through AjoutExport land in the same archive that GenereExport later
 * builds. GenereExport fills the archive header from the static Moteur settings, prepares an
 * emptied temporary folder and asks the archive to build the zip. Any failure, returned or thrown
 * inside the try, is shown in a message box and becomes false.
 */
using System;
using System.Windows.Forms;
using GestionArchivePop;
using Quatevia.Pmsi.Pivoine.Metier.Utilite;
using System.IO;

namespace Quatevia.Pmsi.Pivoine.Metier.Export
{
    class Exportation
    {
        private string SgnApp = string.Empty;
        private string SgnDAT = string.Empty;
        private string NomExp = string.Empty;
        /// <summary>
        /// Single archive shared by AjoutExport and GenereExport for the whole life of this object.
        /// </summary>
        private ePOPArchive archive;
        
        public Exportation()
        {
            archive = new ePOPArchive();
        }

        /// <summary>
        /// Builds root.rimp.zip in the export folder, using the Datim signature as the archive
        /// identifier; this requires the signature to have been computed first.
        /// </summary>
        /// <returns>true si l'archive est construite, false sinon</returns>
        public bool GenereExport()
        {
            string nomFic;
            // The name follows the run root set by Moteur.Initialiser; for example, root F.A.P
            // gives export\F.A.P.rimp.zip.
            nomFic = Rep.Export + Moteur.ChaineRacineNomTraitement + ".rimp.zip";

            #region "Suppression des fichiers d'export existant"
            // The delete sits outside the try, so an I/O error here reaches the caller instead of
            // becoming false.
            if (File.Exists(nomFic))
            {
                File.Delete(nomFic);
            }
            #endregion

            try
            {
                archive.Finess = Moteur.ChaineNoFiness;
                archive.Annee = Moteur.ChaineAnnee;
                archive.Periode = Moteur.ChainePeriode;
                archive.ArchiveFilePath = nomFic;
                archive.ApplicationCible = "mat2a";
                archive.ChampPMSI = "psy";
                archive.Statut = "dgf";
                archive.TypeArchive = "rimp";
                archive.ApplicationGeneratrice = Application.ProductName + " " + Application.ProductVersion;
                archive.SignatureApplicationGeneratrice = Moteur.ChaineSignatureVersion;
                archive.NbPartiesArchive = "1";
                archive.NumeroArchive = "0";
                archive.DatafileName = "data.zip";

                // The temporary folder is created on first use and emptied otherwise, so every
                // build starts from an empty folder.
                string repExp = Rep.Wks + @"temp\";
                if (!Directory.Exists(repExp))
                {
                    Directory.CreateDirectory(repExp);
                }
                else
                {
                    Util.SupprimeFichiers(repExp);
                }
                archive.RepertoireTemporaire = repExp;
                // ChaineSignatureDatim is emptied at the start of each signature computation and
                // stays empty if that computation fails.
                archive.ArchiveID = Moteur.ChaineSignatureDatim;

                // A failed build is reported to the user and returned as false.
                if (!archive.construitArchive())
                {
                    MessageBox.Show("La création de l'archive d'export n'a pas abouti", "PIVOINE - Génération du fichier d'export", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("La création de l'archive d'export n'a pas abouti : " + Environment.NewLine + e.Message, "Export - Génération du fichier", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        public void AjoutExport(string sFichier)
        {
            archive.ajoutFichier(sFichier);
        }
    }
}
