using System;
using System.IO;
using System.Windows.Forms;

namespace Quatevia.Pmsi.Pivoine.Metier.Export
{
    /// <summary>
    /// Classe qui permet de générer le zip d'export pour le dépot des fichiers de contrôles internes et externes
    /// </summary>
    class GenererZip
    {
        /// <summary>
        /// Méthode qui permet de récuperer les fichiers de contôles externes pour les mettre dans le fichier Zip AVEC signature UTILISE POUR LE DEPOT ePOP3 !!!
        /// </summary>
        /// <returns>true si succès, false sinon</returns>
		public static bool CreaZipEpop3()
		{
			Exportation cMonZip = new Exportation();
			// Only the first match of each pattern is added; any further files with the same
			// extension in the folder are left out of the archive.
			string[] sTabFichiersAExporter = { "*.rpsa", "*.ctls", "*.ano", "*.r3a", "*.ctla", "*.sta" };

			try
			{
				foreach (string sMaskFichier in sTabFichiersAExporter)
				{
					string[] sFichIn = Directory.GetFiles(Rep.WksSauvOut, sMaskFichier);
					if (sFichIn.Length>0)
						cMonZip.AjoutExport(sFichIn[0]);
				}

				// Ajoute la signature
				string sTmpSgn = Rep.Wks + "sgndatim.ver";
				// The signature file is always added, even when no data file matched; whether a
				// missing signature file is an error depends on the export class.
				cMonZip.AjoutExport(sTmpSgn);

                //Generation du Zip
                if (!cMonZip.GenereExport())
                    return false;

				return true;
			}
			catch (Exception exc)
			{
				string msg = "Le fichier d'export n'a pas pu être généré, une erreur s'est produite : ";
				msg += Environment.NewLine + Environment.NewLine + exc.Message;
				MessageBox.Show(msg, "PIVOINE - Problème de création du zip d'export", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}//Création du Zip d'export POP3
    }
}
