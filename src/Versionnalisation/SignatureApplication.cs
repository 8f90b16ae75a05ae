/*
 * Computes the application's signature by building a fixed list of file paths under the startup
 * folder held in Rep.Demarrage and passing them to UtilPOP.ControlIntegrite.CalculVersion. The
 * paths are built from Rep.Demarrage each time the method runs, so that field must hold the
 * startup folder before the call. Any exception is shown to the user in a message box, and the
 * method then returns an empty string instead of throwing.
 */
using System;
using System.Windows.Forms;
using Quatevia.Pmsi.Pivoine.Metier.Utilite;

namespace Quatevia.Pmsi.Pivoine.Metier.Versionnalisation
{
    /// <summary>
    /// Classe permettant la signature de l'application
    /// </summary>
    public class SignatureApplication
    {

        /// <summary>
        /// Calcul la signature de l'applicatoin
        /// </summary>
        /// <returns>Retourne la signature</returns>
        public static string CalcCtlVersion()
        {
            // The try covers both the path building and the signature computation, so an exception
            // thrown inside CalculVersion is handled by the catch below and does not reach the
            // caller.
            try
            {
                //Chemins d'accès au fichier pour le calcul de la signature
                string[] fics = new string[] 
                {
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" + "Ano.xslt",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.Common.ePmsiInfo.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.Common.Log.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.Commun.ParametrageRepertoire.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.ePOP3.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.ePOP3.Interface.Client.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.Network.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.Pmsi.Pivoine.Metier.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.Tools.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Quatevia.Windows.Forms.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"atihutils.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"QuateviaZipNetLib.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"COMMON.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"ControlIntegrite.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"crcmagic.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Ctla.xslt",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Ctls.xslt",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"DAL.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"DOMAINE.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"Etape1Cs.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"GestionArchivePOP.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"log4net.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"PIVOINE.exe",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"SERVICE.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"System.Data.SQLite.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"verifCRC.dll",
                    Quatevia.Pmsi.Pivoine.Metier.Rep.Demarrage + "\\" +"ZipForge2003.dll"
                };

                // Each entry is the startup folder, a backslash and a file name; for example, if
                // Rep.Demarrage is "D", the entry for the executable is "D\PIVOINE.exe". The
                // result of CalculVersion is returned unchanged.
                return UtilPOP.ControlIntegrite.CalculVersion(fics);
            }
            catch (Exception ex)
            {
                // The user sees a fixed explanatory text, then two line breaks, then the
                // exception's own message.
                string sMessage = "Un problème s'est produit lors du calcul de la signature de l'application. L'erreur est la suivante : ";
                sMessage += Environment.NewLine + Environment.NewLine + ex.Message;
                MessageBox.Show(sMessage, "PIVOINE - Calcul de la signature de l'application", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // No exception is rethrown, so callers must treat an empty signature as the only
                // sign that the computation failed.
                return string.Empty;
            }
        }
    }
}
