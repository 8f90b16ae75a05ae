using Quatevia.Pmsi.Pivoine.Metier;
using Quatevia.Pmsi.Pivoine.Metier.Utilite;

namespace Quatevia.Pmsi.Pivoine.Metier
{
	/// <summary>
	/// Classe gérant les chemins du programme
	/// on instancie à chaques traitements
	/// </summary>
	public class Rep
	{
        #region Propriétés d'instance
        /// <summary>
        /// Ce sont les differents chemins du traitement ici
        /// on peut éventuellement rajouer un chemin aini que
        /// méthode de gestion des chemins
        /// </summary>
        public static string  
			Demarrage,		// lancement de la programme
							// ici les scripts sont executés à partir d'ici
			Travail,		// on ne s'en sert pas pour l'instant (option non pertinente)
			Wks,			// Répertoire de travail
			WksTmp,			// Répertoire de travail temporaire
			WksSauvIn,		// Répertoire de sauvegarde du fichier initial
			WksSauvOut,		// Répertoire de sauvegarde des fichiers en export
			Log,			// Logs sous PivoineA car pas besoin sous PivoineX 
							//(il n'y a pas d'écran, donc pas d'appli console)

			Ref,			// Répertoire de sauvegarde des repères de PMSI 
							// (conserve les numéros originaux
			Sys,			// Répertoire de travail contenant les programmes annexes
			Bd,				// Répertoire contenant la base de données du pivoine pour l'anonymisation
							//et le calcul des numéros temporaires pour l'imputabilité
			Export,			//Répertoire d'export des fichiers de controle external vers l'agence : export vers le ZIP
			Sauvegarde;		//Répertoire de sauvegarde des fichiers après export dans le ZIP
        #endregion Propriétés d'instance

        #region Constructeurs
        /// <summary>
        /// Constructeur pour instancier un objet de cette classe
        /// </summary>
        public Rep()
		{
        }
        #endregion Constructeurs
    }
}
