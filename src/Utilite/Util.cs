using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Quatevia.Pmsi.Pivoine.Metier.Utilite
{
	/// <summary>
	/// Classe utilitaire
	/// </summary>
	public class Util
	{
		/// <summary>
		/// Suppression du fichier passé en paramètre
		/// </summary>
		/// <param name="fic">Fichier à supprimer</param>
		public static void Suppr(string fic)
		{
			// A failed delete is reported to the user and never rethrown, so callers cannot tell
			// whether the file is gone.
			try
			{
				FileInfo myFile = new FileInfo(fic);
				if (myFile.Exists)
					myFile.Delete();
			}
			catch {
				MessageBox.Show("Erreur dans la suppression du fichier " + fic
					, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

        /// <summary>
        /// Teste l'existence d'un fichier, passé en paramètre
        /// </summary>
        /// <param name="sPathFic">Chemin du fichier</param>
        /// <returns>True si le fichier existe, false sinon</returns>
        public static bool ExisteFichier(string sPathFic)
        {
            // Any path error (bad characters, too long, no access) is reported as "does not exist"
            // rather than thrown.
            try
            {
                FileInfo myFile = new FileInfo(sPathFic);
                if (myFile.Exists)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copie d'un fichier passé en paramètre d'entrée (sPath1) vers un fichier passé en paramètre de sortie (sPath2)
        /// </summary>
        /// <param name="sPath1">Fichier entrée</param>
        /// <param name="sPath2">Fichier de sortie</param>
        /// <returns>True si pas de problème, False sinon</returns>
        public static bool CopieFichier(string sPath1, string sPath2)
        {
            try
            {
                if (ExisteFichier(sPath1))
                {
					// The target is removed first, even though the copy below overwrites; if that
					// delete fails, a warning is shown and the copy still runs.
					if (ExisteFichier(sPath2))
						Suppr(sPath2);
                    // Returns false only when the source is missing or the copy throws; a warning
                    // from the earlier delete does not change the result.
                    File.Copy(sPath1, sPath2, true);
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Renvoi un code date heure pour le traitement (incrémentation rapide des numéros anonymes).
        /// </summary>
        /// <returns>Une chaine date heure sous la forme d'une chaîne de 14 caractères</returns>
        public static string CalculChaineDateHeureTraitement()
        {
            // On récupère la date heure actuel
            DateTime dtActuel = DateTime.Now;
            // format international, built from the date's own parts whatever the culture
            String laDate = dtActuel.Year.ToString().PadLeft(4, '0') + dtActuel.Month.ToString().PadLeft(2, '0') +
                            dtActuel.Day.ToString().PadLeft(2, '0');
            // Example: 7 March 2024 at 09:05:03 gives "20240307090503", 14 characters, with each
            // part zero-padded to a fixed width.
            String leTmps = dtActuel.Hour.ToString().PadLeft(2, '0') +
                            dtActuel.Minute.ToString().PadLeft(2, '0') +
                            dtActuel.Second.ToString().PadLeft(2, '0');
            return laDate + leTmps;
        }

        /// <summary>
        /// Permet d'afficher un fichier avec l'outil que l'on a sur son poste
        /// et qui est associé à l'extension du fichier
        /// </summary>
        /// <param name="fic">Fichier à afficher</param>
        public static void Affiche(string fic)
        {
            try
            {
                // The file opens in whatever application the shell associates with its extension;
                // nothing here waits for that application.
                if (ExisteFichier(fic))
                    System.Diagnostics.Process.Start(fic); // Lance l'application associée à l'extension fic
                else
                    MessageBox.Show("Le fichier demandé n'existe pas", "Avertissement",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch
            {
                MessageBox.Show("Le fichier ne peut pas être ouvert. " +
                    "Vous ne disposez peut-être pas d'application capable d'ouvrir ce type de fichier : " + fic, "PAPRICA - Message"
                    , MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// renomme/deplace un fichier indiqué en source
        /// </summary>
        /// <param name="ficSource">fichier à renommer/deplacer</param>
        /// <param name="ficDest">fichier de destination</param>
        /// <returns>vrai si renommé, faux sinon</returns>
        public static bool Rename(string ficSource, string ficDest)
        {
            try
            {
                if (File.Exists(ficSource))
                {
					// A move is done as delete-target, copy, delete-source. If the final delete
					// fails, false is returned even though the destination already holds the copy.
					Suppr(ficDest);
                    File.Copy(ficSource, ficDest, true);
                    File.Delete(ficSource);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Suppression des fichiers temporaires du traitement
        /// </summary>
        /// <param name="sPath">Chemin des fichiers temporaires du traitement</param>
        public static void SuppressionFichiersTemporaires(string sPath)
        {
            // Only these fixed names are removed, and a missing file is skipped silently; any
            // other intermediate file stays in the folder.
            Util.Suppr(sPath + "\\ANOHOSP1.SRT");
            Util.Suppr(sPath + "\\ANOHOSP1B.SRT");
            Util.Suppr(sPath + "\\ANO-PMSI.$$$");
            Util.Suppr(sPath + "\\ANO-PMSI.$$$.SRT");
            Util.Suppr(sPath + "\\ANO-PMSI.$$$.SRT1");
            Util.Suppr(sPath + "\\etape1.err");
            Util.Suppr(sPath + "\\etape1.log");
            Util.Suppr(sPath + "\\fich1.ssp");
            Util.Suppr(sPath + "\\fich2.ssp");
            Util.Suppr(sPath + "\\ficinterra.txt");
            Util.Suppr(sPath + "\\ficinterra.txt.srt");
            Util.Suppr(sPath + "\\HOSPMSI1.SRT");
            Util.Suppr(sPath + "\\hospmsi.$$$");
            Util.Suppr(sPath + "\\SRPSSA.$$$.srt");
            Util.Suppr(sPath + "\\fic_entree.bis.txt");
        }

        /// <summary>
        /// Permet d'effacer le contenu d'un dossier
        /// </summary>
        /// <param name="sDir">Chemin du dossier objet</param>
        public static void SupprimeFichiers(string sDir)
        {
            // The folder is listed outside the try, so a missing directory throws to the caller.
            // Deletion stops at the first file that fails, leaving the rest in place.
            DirectoryInfo diDir = new DirectoryInfo(sDir);
            FileInfo[] fiFiles = diDir.GetFiles();
            try
            {
                for (int i = 0; i < fiFiles.Length; i++)
                    fiFiles[i].Delete();
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur dans la suppression des fichiers du dossier " + diDir.Name);
            }
        }

        /// <summary>
        /// Permet d'ajouter le contenu d'un fichier à un autre fichier en cours de création
        /// </summary>
        /// <param name="sNomFic">Nom du fichier à concaténer au fichier en cours de création</param>
        /// <param name="swFic">Flux du fichier en cours de création</param>
        public static void ConcatFic(string sNomFic, StreamWriter swFic)
        {
            // WriteLine adds a line break after the content, so a file that already ends with one
            // leaves a blank line in the output. A missing file adds nothing.
            if (File.Exists(sNomFic))
            {
                //lecture du fichier
                StreamReader sr = new StreamReader(sNomFic, Encoding.Default);
                //on copie le contenu du fichier dans le fichier en cours
                swFic.WriteLine(sr.ReadToEnd());
                sr.Close();
            }
        }

        /// <summary>
        /// Permet de savoir si un fichier est un fichier vide à l'aide de la méthode Peek de la classe StreamReader (renvoie la valeur -1 pour un fichier vide)
        /// </summary>
        /// <param name="cheminFichier">chemin du fichier</param>
        /// <returns>retourne true si le fichier est vide, false sinon</returns>
        public static bool TestFichierVide(string cheminFichier)
        {
            // Empty means no character is available after any byte-order mark. Open errors are
            // rethrown, not treated as empty.
            StreamReader streamReader = null;
            bool bFicVide= true;
            try
            {
                streamReader = new StreamReader(cheminFichier);
                if(streamReader.Peek() != -1)
                    bFicVide = false;
            }
            catch
            {
                throw;
            }
            finally
            {
                if(streamReader != null)
                    streamReader.Close();
            }
            return bFicVide;
        }

        /// <summary>
        /// Test la validité d'une date fournie en tant que chaine de caractères et indique Vrai si la date est valide
        /// </summary>
        /// <param name="laDate">Date saisie dans le contrôle de saisi</param>
        /// <returns>True si la date est valide, false sinon</returns>
        public static bool IsDate(string laDate)
        {
            try
            {
                // The exact format "ddMMyyyy" with no separators is required; "31022024" fails
                // because the day does not exist, and "1022024" fails because it has seven digits.
                CultureInfo culture = new CultureInfo("fr-FR", true);
                DateTime.ParseExact(laDate, "ddMMyyyy", culture, DateTimeStyles.None);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Teste la validité d'une date de début par rapport à une date de fin et indique Vrai si la date de début
        /// et inférieure ou égale à la date de fin
        /// </summary>
        /// <param name="dateDebut">Date du début de période</param>
        /// <param name="dateFin">Date de la fin de période</param>
        /// <returns>True si la date de début est inférieure ou égale à la date de fin, Faux sinon.</returns>
        public static bool ControlePeriode(string dateDebut, string dateFin)
        {
            try
            {
                DateTime dtDebut;
                DateTime dtFin;
                CultureInfo culture = new CultureInfo("fr-FR", true);
                // Both dates must parse. An unreadable date returns false, the same result as a
                // start date after the end date. Equal dates are accepted.
                dtDebut = DateTime.ParseExact(dateDebut, "ddMMyyyy", culture, DateTimeStyles.None);
                dtFin = DateTime.ParseExact(dateFin, "ddMMyyyy", culture, DateTimeStyles.None);
                if (DateTime.Compare(dtDebut, dtFin) > 0)
                    return false;
                else
                    return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// Mise en normalisation du fichier de PMSI passé en entrée
		/// </summary>
		/// <param name="ficEnt">Fichier données PMSI brut</param>
		/// <param name="ficSor">Fichier données PMSI formaté</param>
		/// <param name="message">Le message à colorier en rouge en cas d'erreur</param>
		public static void MiseEnNormalisation(string ficEnt, string ficSor, string message)
		{
			StreamReader sFicEnt = null;
			StreamWriter sFicSor = null;
			string sLigEnt = string.Empty;
			try
			{
				StringBuilder sbLigSor = new StringBuilder();
				sFicEnt = new StreamReader(ficEnt, Encoding.Default);
				sFicSor = new StreamWriter(ficSor, false, Encoding.Default);
				// The line's first three characters, taken before upper-casing, choose the layout.
				// A shorter line has no known layout and is written back as it was read.
				while ((sLigEnt = sFicEnt.ReadLine()) != null)
					sFicSor.WriteLine(NormaliseLigne(sLigEnt.ToUpper(), sLigEnt.Substring(0, Math.Min(3, sLigEnt.Length)), sbLigSor));
			}
			catch (Exception ex)
			{
				// The error is kept as the inner exception, and any output already written is
				// closed in place.
				throw new Exception("Mise en normalisation du fichier", ex);
			}
			finally
			{
				if (sFicEnt != null)
					sFicEnt.Close();
				if (sFicSor != null)
					sFicSor.Close();
			}
		}

		/// <summary>
		/// Mise en normalisation du fichier PMSI passé en entrée
		/// </summary>
		/// <param name="ficEnt">Fichier des prestations externes à normalisé</param>
		/// <param name="ficSor">Fichier normalisé</param>
		/// <param name="message">le message à coloriser en erreur</param>
		public static void MiseEnNormalisationHPP(string ficEnt, string ficSor, string message)
		{
			StreamReader sFicEnt = null;
			StreamWriter sFicSor = null;
			string sLigEnt = string.Empty;
			try
			{
				StringBuilder sbLigSor = new StringBuilder();
				sFicEnt = new StreamReader(ficEnt, Encoding.Default);
				sFicSor = new StreamWriter(ficSor, false, Encoding.Default);
				// Every line uses the "HPP" layout, whatever its content.
				while ((sLigEnt = sFicEnt.ReadLine()) != null)
					sFicSor.WriteLine(NormaliseLigne(sLigEnt.ToUpper(), "HPP", sbLigSor));
			}
			catch (Exception ex)
			{
				throw new Exception("Mise en normalisation du fichier", ex);
			}
			finally
			{
				if (sFicEnt != null)
					sFicEnt.Close();
				if (sFicSor != null)
					sFicSor.Close();
			}
		}

		/// <summary>
		/// Mise en normalisation du fichier PMSI d'anonymisation passé en entrée
		/// </summary>
		/// <param name="ficEnt">Fichier HOSP d'anonymisation à normalisé</param>
		/// <param name="ficSor">Fichier normalisé</param>
		/// <param name="message">le message à coloriser en erreur</param>
		public static void MiseEnNormalisationANOHOSP(string ficEnt, string ficSor, string message)
		{
			StreamReader sFicEnt = null;
			StreamWriter sFicSor = null;
			string sLigEnt = string.Empty;
			try
			{
				StringBuilder sbLigSor = new StringBuilder();
				sFicEnt = new StreamReader(ficEnt, Encoding.Default);
				sFicSor = new StreamWriter(ficSor, false, Encoding.Default);
				// Every line uses the "ANOH" layout, whatever its content.
				while ((sLigEnt = sFicEnt.ReadLine()) != null)
					sFicSor.WriteLine(NormaliseLigne(sLigEnt.ToUpper(), "ANOH", sbLigSor));
			}
			catch (Exception ex)
			{
				throw new Exception("Mise en normalisation du fichier", ex);
			}
			finally
			{
				if (sFicEnt != null)
					sFicEnt.Close();
				if (sFicSor != null)
					sFicSor.Close();
			}
		}

		/// <summary>
		/// Mise en normalisation de la ligne passée en parametre
		/// </summary>
		/// <param name="ligEnt">Ligne entrée</param>
		/// <param name="fmt">Format de la ligne</param>
		/// <param name="sbLigSor">La ligne en normartionalisée</param>
		/// <returns>Renvoi la chaine en normalisation</returns>
		private static string NormaliseLigne(string ligEnt, string fmt, StringBuilder sbLigSor)
		{
			// Each reference rewrites one fixed-width field in turn, and each rewrite works on the
			// result of the previous one. Any failure, such as a line shorter than a field's end,
			// returns the current line unchanged.
			List<RefAModifier> OReferences = new List<RefAModifier>();
			try
			{
				OReferences = RenvoiRefAMod(fmt, OReferences);
				sbLigSor.Remove(0, sbLigSor.Length);
				foreach (RefAModifier o in OReferences)
				{
					if (o == null)
						return ligEnt;
					sbLigSor.Remove(0, sbLigSor.Length);
					// The field is rebuilt at its exact width, so the total line length is
					// preserved. Example: position 105, width 4, right-aligned: " 12 " becomes "
					// 12".
					sbLigSor.Append(ligEnt.Substring(0, o.iPosRef));
					if (o.eCadRef == RefAModifier.eCadrage.gauche)
						sbLigSor.Append(ligEnt.Substring(o.iPosRef, o.iTailleRef).Trim().PadRight(o.iTailleRef, o.cRempRef));
					if (o.eCadRef == RefAModifier.eCadrage.droite)
						sbLigSor.Append(ligEnt.Substring(o.iPosRef, o.iTailleRef).Trim().PadLeft(o.iTailleRef, o.cRempRef));
					sbLigSor.Append(ligEnt.Substring(o.iPosRef + o.iTailleRef));
					ligEnt = sbLigSor.ToString();
				}
				return ligEnt;
			}
			catch
			{
				return ligEnt;
			}
			finally
			{
				OReferences = null;
			}
		}

		/// <summary>
		/// Initialise les références à modifier dans le fichier à normaliser
		/// </summary>
		/// <param name="sFmt">Format de la ligne en cours de traitement</param>
		/// <param name="OReferences">La collection à initialisée</param>
		/// <returns>La collection initialisée</returns>
		private static List<RefAModifier> RenvoiRefAMod(string sFmt, List<RefAModifier> OReferences)
		{
			// References created without setting values keep the constructor defaults: position
			// 21, width 20, left-aligned.
			RefAModifier oRefI0;//RSS
			RefAModifier oRefI1;// no fichier

			RefAModifier oRefUMI;
			RefAModifier oRefUMF;
			RefAModifier oNumPat;

			RefAModifier RefI0MCO_NCHAMP;
			RefAModifier RefI1MCO_NCHAMP;

			RefAModifier oRef_BUFFERIN;

			RefAModifier oRefIPP;

			RefAModifier oRefI0MCO;
			RefAModifier oRefI1MCO;

			try
			{
				switch (sFmt)
				{
					case "H03":
					case "HA3":
					case "H13":
					case "HB3":
						// The list is cleared before filling, so the shared list never carries
						// fields from a previous format. An unknown format returns an empty list,
						// and the line is then written back as it was read.
						OReferences.Clear();
						oRefI0 = new RefAModifier();
						oRefI1 = new RefAModifier();
						oRefI1.iPosRef = 105;
						oRefI1.iTailleRef = 4;
						oRefI1.eCadRef = RefAModifier.eCadrage.droite;
						oRefI1.cRempRef = ' ';

						oRef_BUFFERIN = new RefAModifier();
						oRef_BUFFERIN.iPosRef = 158;
						oRef_BUFFERIN.iTailleRef = 4;
						oRef_BUFFERIN.eCadRef = RefAModifier.eCadrage.droite;
						oRef_BUFFERIN.cRempRef = ' ';
						// Order matters here: the default field at 21–40 is handled before the
						// fields further along the line.
						OReferences.Add(oRefI0);
						OReferences.Add(oRefI1);
						OReferences.Add(oRef_BUFFERIN);

						oRefIPP = new RefAModifier();
						oRefIPP.iPosRef = 41;
						oRefIPP.iTailleRef = 20;
						oRefIPP.eCadRef = RefAModifier.eCadrage.gauche;
						oRefIPP.cRempRef = ' ';
						OReferences.Add(oRefIPP);

						break;
					case "H04":
					case "H14":
						OReferences.Clear();
						oRefI0MCO = new RefAModifier();
						oRefI1MCO = new RefAModifier();
						oRefI1MCO.iPosRef = 105;
						oRefI1MCO.iTailleRef = 4;
						oRefI1MCO.eCadRef = RefAModifier.eCadrage.droite;
						oRefI1MCO.cRempRef = ' ';

						RefI0MCO_NCHAMP = new RefAModifier();
						RefI0MCO_NCHAMP.iPosRef = 158;
						RefI0MCO_NCHAMP.iTailleRef = 4;
						RefI0MCO_NCHAMP.eCadRef = RefAModifier.eCadrage.droite;
						RefI0MCO_NCHAMP.cRempRef = ' ';
						OReferences.Add(oRefI0MCO);
						OReferences.Add(oRefI1MCO);
						OReferences.Add(RefI0MCO_NCHAMP);

						RefI1MCO_NCHAMP = new RefAModifier();
						RefI1MCO_NCHAMP.iPosRef = 41;
						RefI1MCO_NCHAMP.iTailleRef = 9;
						RefI1MCO_NCHAMP.eCadRef = RefAModifier.eCadrage.droite;
						RefI1MCO_NCHAMP.cRempRef = ' ';
						OReferences.Add(RefI1MCO_NCHAMP);

						break;
					case "HPP":
						OReferences.Clear();
						oRefUMI = new RefAModifier();
						oRefUMI.iPosRef = 0;
						oRefUMI.iTailleRef = 20;
						oRefUMI.eCadRef = RefAModifier.eCadrage.gauche;
						oRefUMI.cRempRef = ' ';
						OReferences.Add(oRefUMI);
						oRefUMF = new RefAModifier();
						oRefUMF.iPosRef = 20;
						oRefUMF.iTailleRef = 20;
						oRefUMF.eCadRef = RefAModifier.eCadrage.gauche;
						oRefUMF.cRempRef = ' ';
						OReferences.Add(oRefUMF);
						break;
					case "ANOH":
						OReferences.Clear();
						oNumPat = new RefAModifier();
						oNumPat.iPosRef = 37;
						oNumPat.iTailleRef = 20;
						oNumPat.eCadRef = RefAModifier.eCadrage.gauche;
						oNumPat.cRempRef = ' ';
						OReferences.Add(oNumPat);
						break;
				}
				return OReferences;
			}
			catch
			{
				return OReferences;
			}
		}	

		/// <summary>
		/// Permet de récuperer la période courrante dans les ComboBox et de la valoriser dans le moteur 
		/// pour mettre en place les éléments de périodes dans les chaînes du moteur.
		/// </summary>
		/// <param name="cbAnnee">ComboBox des années</param>
		/// <param name="cbPeriode">ComboBox des périodes</param>
		/// <returns>Vrai</returns>
		public static bool RecuperePeriode(ComboBox cbAnnee, ComboBox cbPeriode)
		{
			try
			{
				// On recupère l'année
				string sAnnee = cbAnnee.Text.Trim();
				// On récupère la période
				int iNoPer = cbPeriode.SelectedIndex;
				//On valide que l'indice et l'année soit correct
				if (sAnnee == String.Empty || iNoPer < 0)
					return false;
				Moteur.ChaineAnnee = sAnnee;
				// The zero-based index becomes a one-based period: index 0 gives "1" and index 11
				// gives "12". Index 12 would wrap to "0".
				Moteur.ChainePeriode = Convert.ToString((iNoPer + 1) % 13);
				//On met en place les chemins ues par le moteur 
				Moteur.ChaineRacineNomTraitement = Moteur.ChaineNoFiness + "." + 
					Moteur.ChaineAnnee + "." + Moteur.ChainePeriode;
				return true;
			}
			catch (Exception e)
			{
				string sMsgErr = "Une erreur s'est produite lors de la prise en compte de la période de traitement. Le traitement ne peut pas être effectué.";
				sMsgErr += "L'erreur est la suivante : ";
				sMsgErr += Environment.NewLine + Environment.NewLine + e.Message;
				MessageBox.Show(sMsgErr, "PAPRICA - Enregistrement de la période de traitement",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
		}

	    /// <summary>
	    /// Classe permettant de gérer les références à modifier dans le fichier à normaliser
	    /// </summary>
	    private class RefAModifier
	    {
	        /// <summary>
	        /// Describes one fixed-width field: its start, its width, its alignment and the padding
	        /// character used to refill it.
	        /// </summary>
	        public enum eCadrage { gauche, droite }

	        public int iPosRef;
	        public int iTailleRef;
	        public eCadrage eCadRef;
	        public char cRempRef;

	        /// <summary>
	        /// Constructeur pour instancier un objet de ce type.
	        /// Les valeurs par défaut des propriètés d'instance sont renseignés.
	        /// </summary>
	        public RefAModifier() 
	        {
	            // Defaults make a field starting at offset 21, 20 characters wide, left-aligned
	            // and padded with spaces.
	            iPosRef = 21;
	            iTailleRef = 20;
	            eCadRef = eCadrage.gauche;
	            cRempRef = ' ';
	        }
	    }
    }
}
