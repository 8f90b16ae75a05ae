/*
 * Saves the inputs and outputs of a processing run and derives its Datim signature.
 * SauvegardeFichiersTraitement runs the steps in a fixed order: reset the sauvin and sauvout work
 * folders, copy input files into sauvin and output and log files into sauvout, zip each folder
 * into the backup directory, then compute the signature over both folders. Which files are copied
 * depends on Moteur.BoolTraitementRPS and BoolTraitementRPA. The root name, archive name, counters
 * and resulting signature all pass through Moteur's static properties.
 */
using System;
using Quatevia.Pmsi.Pivoine.Metier.Utilite;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QUATEVIA.API.PP.Commun.Utils;
using Quatevia.Common.ePmsiInfo;
using System.Security.Policy;
using System.Windows.Forms;

namespace Quatevia.Pmsi.Pivoine.Metier
{
    class Sauvegarde
    {
        public Sauvegarde()
        {
        }

        /// <summary>
        /// Each step reads what the previous one left on disk or in Moteur. An exception from any
        /// step is caught here, shown to the user and returned as false.
        /// </summary>
        public static bool SauvegardeFichiersTraitement()
        {
            try
            {
                ReinitRepSauvegarde();
                SauvegarderFichiersEntree();
                SauvegarderFichiersSortie();
                // The zip step must come before the signature because it sets
                // Moteur.NomArchiveCourante, which is written into sgndatim.ver.
                if (!CreerZipSauvegardeInOut())
                {
                    return false;
                }
                // The folders are listed only now, after both copy steps, so the signature covers
                // every file saved during this run.
                return CreerFichierSignatureDatim(Directory.GetFiles(Rep.WksSauvIn), Directory.GetFiles(Rep.WksSauvOut));
            }
            catch (Exception e)
            {
                string chaineMessageAffich;
                chaineMessageAffich = "Erreur de fin de traitement : la création de la sauvegarde ou le calcul de la signature Datim n'ont pas pu être effectués. Veuillez essayer de relancer le traitement. L'erreur est la suivante : ";
                chaineMessageAffich += Environment.NewLine + Environment.NewLine;
                chaineMessageAffich += e.Message;
                MessageBox.Show(chaineMessageAffich, "PIVOINE - Sauvegarde de fin de traitement", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        private static void ReinitRepSauvegarde()
        {
            // Existing folders are emptied rather than kept, so files from an earlier run never
            // reach the zips or the signature. This also keeps the input copies below, which do
            // not overwrite, from hitting an existing destination.
            if (!Directory.Exists(Rep.WksSauvIn))
            {
                Directory.CreateDirectory(Rep.WksSauvIn);
            }
            else
            {
                Util.SupprimeFichiers(Rep.WksSauvIn);
            }
            if (!Directory.Exists(Rep.WksSauvOut))
            {
                Directory.CreateDirectory(Rep.WksSauvOut);
            }
            else
            {
                Util.SupprimeFichiers(Rep.WksSauvOut);
            }
        }

        private static void SauvegarderFichiersEntree()
        {
            string strFichierEntreeAutogen = string.Empty;
            // Input copies get the run root as a prefix; for example, root F.A.P turns the RPS
            // file into sauvin\F.A.P.rps.txt.
            string strCheminNomFichier = Rep.WksSauvIn + Moteur.ChaineRacineNomTraitement;
            if (Moteur.BoolTraitementRPS)
            {
                File.Copy(Moteur.FichierRPS, strCheminNomFichier + ".rps.txt");
                File.Copy(Moteur.FichierAnoHosp, strCheminNomFichier + ".anohosp.txt");
                // The hospitalisation file is optional. When it is absent, the generated
                // hosp_pmsi.autogen.txt from the work folder is saved instead, and a missing
                // generated file throws.
                if (File.Exists(Moteur.FichierHospPmsi))
                {
                    File.Copy(Moteur.FichierHospPmsi, strCheminNomFichier + ".hosppmsi.txt");
                }
                else
                {
                    strFichierEntreeAutogen = Rep.Wks + "hosp_pmsi.autogen.txt";
                    File.Copy(strFichierEntreeAutogen, strCheminNomFichier + ".hosp_pmsi.autogen.txt");
                }
                // Control files are saved only when the run produced them.
                strFichierEntreeAutogen = Rep.Wks + "rps.ctrl.txt";
                if (File.Exists(strFichierEntreeAutogen))
                {
                    File.Copy(strFichierEntreeAutogen, strCheminNomFichier + ".rps.ctrl.txt");
                }
            }
            if (Moteur.BoolTraitementRPA)
            {
                File.Copy(Moteur.FichierRPA, strCheminNomFichier + ".rpa.txt");
                strFichierEntreeAutogen = Rep.Wks + "rpa.ctrl.txt";
                if (File.Exists(strFichierEntreeAutogen))
                {
                    File.Copy(strFichierEntreeAutogen, strCheminNomFichier + ".rpa.ctrl.txt");
                }
            }
        }

        private static void SauvegarderFichiersSortie()
        {
            List<string> listeFichiersSortie = new List<string>();
            // Outputs are first copied inside the work folder under the root prefix, for example
            // rps.rpsa becomes F.A.P.rpsa, and these prefixed copies are what go to sauvout.
            string strCheminNomFichier = Rep.Wks + Moteur.ChaineRacineNomTraitement;

            if (Moteur.BoolTraitementRPS)
            {
                File.Copy(Rep.Wks + "rps.rpsa", strCheminNomFichier + ".rpsa");
                listeFichiersSortie.Add(strCheminNomFichier + ".rpsa");
                File.Copy(Rep.Wks + "rps.ctls", strCheminNomFichier + ".ctls");
                listeFichiersSortie.Add(strCheminNomFichier + ".ctls");
                File.Copy(Rep.Wks + "chainage.ano.txt", strCheminNomFichier + ".ano");
                listeFichiersSortie.Add(strCheminNomFichier + ".ano");
                File.Copy(Rep.Wks + "tra.txt", strCheminNomFichier + ".tra.txt");
                listeFichiersSortie.Add(strCheminNomFichier + ".tra.txt");
                File.Copy(Rep.Wks + "sta.txt", strCheminNomFichier + ".sta");
                listeFichiersSortie.Add(strCheminNomFichier + ".sta");
            }
            if (Moteur.BoolTraitementRPA)
            {
                File.Copy(Rep.Wks + "rpa.r3a", strCheminNomFichier + ".r3a");
                listeFichiersSortie.Add(strCheminNomFichier + ".r3a");
                File.Copy(Rep.Wks + "rpa.ctla", strCheminNomFichier + ".ctla");
                listeFichiersSortie.Add(strCheminNomFichier + ".ctla");
            }

            // ajout des logs dans la liste des fichiers de sortie
            foreach (string fichLog in Directory.GetFiles(Rep.Travail + "\\log"))
            {
                // Each log is also copied inside the log folder with the root joined directly to
                // its name, for example x.log.txt gives F.A.Px.log.txt. The list keeps the
                // original path, so sauvout receives the log under its own name.
                FileInfo infoFichLog = new FileInfo(fichLog);
                File.Copy(fichLog, Rep.Travail + "\\log\\" + Moteur.ChaineRacineNomTraitement + infoFichLog.Name);
                listeFichiersSortie.Add(fichLog);
            }

            // transfert des fichiers de sortie dans Rep.WksSauvOut
            foreach (string fichSortie in listeFichiersSortie)
            {
                if (!string.IsNullOrEmpty(fichSortie))
                {
                    string nomFich = Path.GetFileName(fichSortie);
                    string fichDest = Rep.WksSauvOut + nomFich;
                    Util.CopieFichier(fichSortie, fichDest);
                }
            }
        }

		public static bool CreerZipSauvegardeInOut()
		{
		    try
		    {
		        // Besides naming both zips, the stamp is stored in Moteur.NomArchiveCourante so
		        // the signature file can record it.
		        string chaineDate = Moteur.ChaineRacineNomTraitement + "." + Util.CalculChaineDateHeureTraitement();
                // Génère le fichier Nom_Finess.Annee.Periode.DATE_HEURE.in.zip
                Moteur.NomArchiveCourante = chaineDate;
                string fichSauvegardeIn = chaineDate + ".in.zip";
                string fichSauvegardeOut = chaineDate + ".out.zip";

                // Both folders are zipped separately into Rep.Sauvegarde, which InitialiserRep
                // creates. If only the out zip fails, the in zip already written stays in place.
                QuateviaZipNetLib zipFileIn = new QuateviaZipNetLib();
                zipFileIn.FolderToZip = Rep.WksSauvIn;
                zipFileIn.ZipFileName = Rep.Sauvegarde + "\\" + fichSauvegardeIn;
                zipFileIn.ZipFolder();

                QuateviaZipNetLib zipFileOut = new QuateviaZipNetLib();
                zipFileOut.FolderToZip = Rep.WksSauvOut;
                zipFileOut.ZipFileName = Rep.Sauvegarde + "\\" + fichSauvegardeOut;
                zipFileOut.ZipFolder();

                return true;
		    }
		    catch (Exception e)
		    {
                string chaineMessageAffich;
                chaineMessageAffich = "La sauvegarde n'a pas pu être effectuée : le traitement ne peut pas se poursuivre. Veuillez relancer le traitement. L'erreur est la suivante : ";
                chaineMessageAffich += Environment.NewLine + Environment.NewLine + e.Message;
                MessageBox.Show(chaineMessageAffich, "PIVOINE - Création des fichiers de sauvegarde", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
		    }
		}

	    public static bool CreerFichierSignatureDatim(string[] repWksSauvIn,string[] repWksSauvOut)
        {
            // Cleared first so that a failure leaves an empty signature rather than one from an
            // earlier run.
            Moteur.ChaineSignatureDatim = String.Empty;
            // Tableau contenant le chemin des fichiers à vérifier
            ArrayList fichiers = new ArrayList();
            // temp2 is a staging folder separate from the temp folder used by the export build.
            string repTemp = Rep.Wks + "temp2";
            string fichierMesure = Rep.Wks + "sgndatim.ver";
            fichiers.AddRange(repWksSauvIn);
            fichiers.AddRange(repWksSauvOut);
            int i;
            string[] valeurs;
            string nomFichier;
            string[] nomFichiers;
            if (!Directory.Exists(repTemp))
            {
                Directory.CreateDirectory(repTemp);
            }
            // Copie des bonnes extensions !
            for (i = 0; i < fichiers.Count; i++)
            {
                valeurs = (fichiers[i].ToString()).Split('\\');
                nomFichier = valeurs[valeurs.Length-1];
                // Files ending in .err.txt, .dif.txt or .log.txt are left out of the signature but
                // stay in the zips.
                if (!(nomFichier.EndsWith(".err.txt") ||nomFichier.EndsWith(".dif.txt") || nomFichier.EndsWith(".log.txt")))
                { 
                    // A name present in both folders keeps the sauvout copy, because output paths
                    // follow input paths in the list and each copy replaces the previous one.
                    if (File.Exists(repTemp + "\\" + nomFichier))
                    {
                        File.Delete(repTemp + "\\" + nomFichier);
                    }
                    File.Copy(fichiers[i].ToString(), repTemp + "\\" + nomFichier);
                }
            }
            // Sorting fixes the order of the files handed to CalculVersion, so its input order
            // does not depend on the order GetFiles returns.
            nomFichiers = Directory.GetFiles(repTemp);
            Array.Sort(nomFichiers);
            try
            {
                Moteur.ChaineSignatureDatim = UtilPOP.ControlIntegrite.CalculVersion(nomFichiers);

                // creation du fichier sgndatim.ver (pour log)
                FichierVer fichVerSgnStat = new FichierVer(Moteur.ChaineSignatureDatim,
                                                           Moteur.ChaineSignatureVersion, Moteur.NomArchiveCourante);
                // NB_PAT and the two RPS counters come from Moteur; Lancer sets them to 0 when no
                // RPS was processed.
                fichVerSgnStat.AjouterLigne("NB_PAT", Moteur.EntierNbNumAnoDistincts.ToString());
                fichVerSgnStat.AjouterLigne("NB_RPS_ERRFORMAT", Moteur.NB_RPS_ERRFORMAT.ToString());
                fichVerSgnStat.AjouterLigne("NB_RPS_HORSPERIODE", Moteur.NB_RPS_HORSPERIODE.ToString());
                fichVerSgnStat.Generer(new FileInfo(fichierMesure));
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Problème dans le calcul de la signature Datim" + Environment.NewLine + e.Message, "PIVOINE - Création de la signature Datim", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            finally
            {
                // destruction des fichiers temporaires
                System.IO.DirectoryInfo dirInfo = new DirectoryInfo(repTemp);
                // This cleanup runs on success and failure alike. The files are deleted first
                // because Directory.Delete without recursion needs an empty folder.
                foreach (FileInfo file in dirInfo.GetFiles("*.*"))
                {
                    file.Delete();
                }
                System.IO.Directory.Delete(repTemp);
            }
        }
    }
}
