using System;
using System.Windows.Forms;
using Quatevia.Pmsi.Pivoine.Metier.Anonymisation;
using Quatevia.Pmsi.Pivoine.Metier.Export;
using Quatevia.Pmsi.Pivoine.Metier.Utilite;
using System.IO;

namespace Quatevia.Pmsi.Pivoine.Metier
{
    /// <summary>
    /// Moteur de traitement de l'application PIVOINE (psy mat2A)
    /// </summary>
    public class Moteur
    {

        #region "Definition des variables"
        private static string _chaineSignatureVersion;
        private static string _chaineNoFiness;
        private static string _chaineNoFinessGeo;
        private static string _chaineAnnee;
        private static string _chainePeriode;
        private static string _chaineRacineNomTraitement;
        private static string _fichierRPS;
        private static string _fichierAnoHosp;
        private static string _fichierHospPmsi;
        private static string _fichierRPA;
        private static bool _boolTraitementOk;
        private static bool _boolTraitementRPS;
        private static bool _boolTraitementRPA;
        private static string _fichierAno;
        private static string _fichierTRA;

        private static string _chaineSignatureDatim;
        private static int _entierNbNumAnoDistincts;
        private static int _nbRpsErr;
        private static int _nbRpsHP;
        private static string _nomArchiveCourante;
        #endregion

        #region "Definition des accesseurs des variables"
        /// <summary>
        /// Chaine de caractère contenant la signature
        /// </summary>
        public static string ChaineSignatureVersion
        {
            get { return _chaineSignatureVersion; }
            set { _chaineSignatureVersion = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le numéro finess
        /// </summary>
        public static string ChaineNoFiness
        {
            get { return _chaineNoFiness; }
            set { _chaineNoFiness = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le numéro finess géographique
        /// </summary>
        public static string ChaineNoFinessGeo
        {
            get { return _chaineNoFinessGeo; }
            set { _chaineNoFinessGeo = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant l'année du traitement
        /// </summary>
        public static string ChaineAnnee
        {
            get { return _chaineAnnee; }
            set { _chaineAnnee = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant ladate du traitement
        /// </summary>
        public static string ChainePeriode
        {
            get { return _chainePeriode; }
            set { _chainePeriode = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le nom de la racine des fichiers du traitement
        /// </summary>
        public static string ChaineRacineNomTraitement
        {
            get { return _chaineRacineNomTraitement; }
            set { _chaineRacineNomTraitement = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le(s) nom(s) fichier RPS du traitement anonymisé
        /// </summary>
        public static string FichierRPS
        {
            get { return _fichierRPS; }
            set { _fichierRPS = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le(s) nom(s) fichier des RPS anonymisé à  traiter
        /// </summary>
        public static string FichierAnoHosp
        {
            get { return _fichierAnoHosp; }
            set { _fichierAnoHosp = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le(s) nom(s) fichier des hospitalisations anonymisé
        /// </summary>
        public static string FichierHospPmsi
        {
            get { return _fichierHospPmsi; }
            set { _fichierHospPmsi = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le(s) nom(s) fichier RPA des RPA anonymisé
        /// </summary>
        public static string FichierRPA
        {
            get { return _fichierRPA; }
            set { _fichierRPA = value; }
        }

        /// <summary>
        /// Booléen indiquant si le traitement s'est bien déroulé
        /// </summary>
        public static bool BoolTraitementOk
        {
            get { return _boolTraitementOk; }
            set { _boolTraitementOk = value; }
        }

        /// <summary>
        /// Booléen indiquant si appréciation de la validité des Résumés de Passage et du calcul des Catégories Annuelles de Consommation
        /// </summary>
        public static bool BoolTraitementRPS
        {
            get { return _boolTraitementRPS; }
            set { _boolTraitementRPS = value; }
        }

        /// <summary>
        /// Booléen indiquant si appréciation de la validité des Résumés par Activité
        /// </summary>
        public static bool BoolTraitementRPA
        {
            get { return _boolTraitementRPA; }
            set { _boolTraitementRPA = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le fichier des numéros anonymes
        /// </summary>
        public static string FichierAno
        {
            get { return _fichierAno; }
            set { _fichierAno = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant le fichier de la traçabilité 
        /// </summary>
        public static string FichierTRA
        {
            get { return _fichierTRA; }
            set { _fichierTRA = value; }
        }

        /// <summary>
        /// Chaine de caractère contenant la signature DATIM du jeu d'entrée + sortie
        /// </summary>
        public static string ChaineSignatureDatim
        {
            get { return _chaineSignatureDatim; }
            set { _chaineSignatureDatim = value; }
        }

        /// <summary>
        /// Entier contenant le nombre de numéros anonymes distincts (pour le log)
        /// </summary>
        public static int EntierNbNumAnoDistincts
        {
            get { return _entierNbNumAnoDistincts; }
            set { _entierNbNumAnoDistincts = value; }
        }

        public static int NB_RPS_ERRFORMAT
        {
            get { return _nbRpsErr; }
            set { _nbRpsErr = value; } 
        }

        public static int NB_RPS_HORSPERIODE
        {
            get { return _nbRpsHP; }
            set { _nbRpsHP = value; }
        }

        public static string NomArchiveCourante
        {
            get { return _nomArchiveCourante; }
            set { _nomArchiveCourante = value; }
        }
        #endregion

        #region "Methodes"
        /// <summary>
        /// Initialisation des paramètres de travail
        /// </summary>
        public static bool Initialiser(string finess, string annee, string periode)
        {
            BoolTraitementOk = true;
            BoolTraitementRPS = false;
            BoolTraitementRPA = false;
            ChaineNoFiness = finess;
            ChaineAnnee = annee;
            ChainePeriode = periode;
            ChaineRacineNomTraitement = ChaineNoFiness + "." + ChaineAnnee + "." + ChainePeriode;
            return true;
        }

        /// <summary>
        /// Lancer le traitement
        /// </summary>
        public static bool Lancer()
        {
            try
            {
                if (Moteur.BoolTraitementRPS)
                {
                    if (!FichierANO.CalculeNbNumerosAnonymesDistincts())
                    {
                        return false;
                    }
                }
                else
                {
                    // Without RPS the counters are zeroed so the signature file does not carry
                    // values from an earlier run.
                    EntierNbNumAnoDistincts = 0;
                    NB_RPS_ERRFORMAT = 0;
                    NB_RPS_HORSPERIODE = 0;
                }

                // Sauvegarder les fichiers d'entree et de sortie
                // Creer le fichier Export  : CreaZipEpop3       + sgndatim.ver
                if (!Sauvegarde.SauvegardeFichiersTraitement()) // creation Datim + creation ZIP CF documentation
                {
                    return false;
                }
                // The export comes after the backup because it uses the Datim signature computed
                // there as its archive identifier.
                if (!GenererZip.CreaZipEpop3())
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                string chaineMessageAffich;
                chaineMessageAffich = "Un problème s'est produit lors de la sauvegarde ou de la création du fichier d'export. L'erreur est la suivante : ";
                chaineMessageAffich += Environment.NewLine + Environment.NewLine + e.Message;
                MessageBox.Show(chaineMessageAffich, "PIVOINE - Sauvegarde et création de l'export", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
        /// <summary>
        /// Initialisation des répertoires de travail
        /// </summary>
        public static bool InitialiserRep()
        {
            try
            {
                #region "Definition des répertoires de travail"
                // Paths end with a backslash, so callers append file names directly; Rep.Travail
                // has none and takes "\\" explicitly.
                Rep.Wks = Rep.Travail + "\\wks\\";
                Rep.WksSauvIn = Rep.Travail + "\\wks\\sauvin\\";
                Rep.WksSauvOut = Rep.Travail + "\\wks\\sauvout\\";
                Rep.WksTmp = Rep.Travail + "\\wks\\tmp\\";
                Rep.Log = Rep.Travail + "\\log\\";
                Rep.Export = Rep.Travail + "\\export\\";
                Rep.Ref = Rep.Travail + "\\ref\\";
                Rep.Sys = Rep.Travail + "\\sys\\";
                Rep.Bd = Rep.Travail + "\\bd\\";
                #endregion

                #region "Creation des répertoires de travail si non existants"
                if (!Directory.Exists(Rep.Travail))
                {
                    Directory.CreateDirectory(Rep.Travail);
                }
                if (!Directory.Exists(Rep.Wks))
                {
                    Directory.CreateDirectory(Rep.Wks);
                }
                if (!Directory.Exists(Rep.WksSauvIn))
                {
                    Directory.CreateDirectory(Rep.WksSauvIn);
                }
                if (!Directory.Exists(Rep.WksSauvOut))
                {
                    Directory.CreateDirectory(Rep.WksSauvOut);
                }
                if (!Directory.Exists(Rep.WksTmp))
                {
                    Directory.CreateDirectory(Rep.WksTmp);
                }
                if (!Directory.Exists(Rep.Sauvegarde))
                {
                    Directory.CreateDirectory(Rep.Sauvegarde);
                }
                if (!Directory.Exists(Rep.Log))
                {
                    Directory.CreateDirectory(Rep.Log);
                }
                if (!Directory.Exists(Rep.Export))
                {
                    Directory.CreateDirectory(Rep.Export);
                }
                if (!Directory.Exists(Rep.Sys))
                {
                    Directory.CreateDirectory(Rep.Sys);
                }
                if (!Directory.Exists(Rep.Ref))
                {
                    Directory.CreateDirectory(Rep.Ref);
                }
                if (!Directory.Exists(Rep.Bd))
                {
                    Directory.CreateDirectory(Rep.Bd);
                }
                #endregion

                #region "Copie des fichiers référentiels"
                // reference import des fichiers Table
                foreach (string fichChemin in Directory.GetFiles(Rep.Demarrage + "\\ref"))
                {
                    FileInfo info = new FileInfo(fichChemin);
                    // Overwrite is on, so reference tables are refreshed from the startup folder
                    // on every initialisation.
                    File.Copy(info.FullName, Rep.Ref + info.Name, true);
                }
                #endregion
                return true;
            }
            catch (Exception e)
            {
                string chaineErr;
                chaineErr = "Un problème s'est produit lors de l'initialisation des répertoires de traitement. L'erreur est la suivante : ";
                chaineErr += Environment.NewLine + Environment.NewLine + e.Message;
                MessageBox.Show(chaineErr, "PIVOINE - Initialisation de l'application", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Methode de nettoyage avant traitement
        /// </summary>
        public static bool NettoyageRepAvantTraitement()
        {
            try
            {
                Util.SupprimeFichiers(Rep.Wks);
                Util.SupprimeFichiers(Rep.Export);

                // The database folder is made by InitialiserRep and File.Delete does nothing when
                // the database file is absent, so a first run does not fail here.
                System.IO.File.Delete(Rep.Bd + @"pivoine.s3db");
                Quatevia.PIVOINE.COMMON.PivoineManager.RepTrav = Rep.Travail;
                // Reconfiguring after the delete points the manager at the work folder with a
                // fresh database.
                Quatevia.PIVOINE.COMMON.PivoineManager.ReConfigure();

                Util.SupprimeFichiers(Rep.Log);
                return true;
            }
            catch (Exception e)
            {
                string chaineErr;
                chaineErr = "Un problème s'est produit lors du nettoyage des répertoires de traitement. L'erreur est la suivante : ";
                chaineErr += Environment.NewLine + Environment.NewLine + e.Message;
                MessageBox.Show(chaineErr, "PIVOINE - Initialisation de l'application", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }            
        }

        /// <summary>
        /// Methode de generation du fichier d'export ZIP respectant le format EPOP 3
        /// </summary>
        /// <param name="repExport">chemin du répertoire dans lequel l'export va être généré</param>
        /// <param name="nomFic">nom du fichier</param>
        public static bool GenererFichierExport(string repExport, string nomFic)
        {
            Quatevia.ePOP3.Basket basketCourant = new Quatevia.ePOP3.Basket("");
            string repFichierZipAGenerer = Rep.Export + ChaineRacineNomTraitement + ".rimp.zip";
            try
            {
                basketCourant.AddFile(repFichierZipAGenerer);
                basketCourant.Export(repExport);
                return true;
            }
            catch (Exception e)
            {
                string chaineErr;
                chaineErr = "Le fichier d'export n'a pas pu être généré, une erreur s'est produite : " + e.Message;
                MessageBox.Show(chaineErr, "PIVOINE - Problème de génération du fichier zip d'export", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
        #endregion
    }
}
