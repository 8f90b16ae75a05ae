using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Collections;

namespace Quatevia.Pmsi.Pivoine.Metier.Anonymisation
{
    /// <summary>
    /// Classe déclinant les méthodes pour le controle du fichier ANO
    /// </summary>
    class FichierANO
    {
        /// <summary>
        /// Méthode qui permet de récuperer le nombre de numéros anonymes distinct dans le fichier ANO d'entrée des contôles externes
        /// </summary>
        /// <returns>True que si mise en place de la valeur OK.False sinon KO</returns>
        public static bool CalculeNbNumerosAnonymesDistincts()
        {
            //Hashtable pour stocker des couples (key,value) afin de récuperer que les valeurs distinctes
            Hashtable MyHashNumAnos = null;
            // The anonymous number is the 17 characters from offset 37. A line shorter than 54
            // characters throws, which shows the error and leaves the previous count in place.
            try
            {
                MyHashNumAnos = new Hashtable();
                string sLigne;
                int iNbLig = 0;
                using (StreamReader sr = new StreamReader(Rep.Wks + "chainage.ano.txt", Encoding.Default))
                {
                    while ((sLigne = sr.ReadLine()) != null)
                    {
                        iNbLig ++;
                        // Keys are compared exactly, so numbers that differ only in case or
                        // trailing spaces count as distinct. The stored line number is the first
                        // occurrence and is never read.
                        string sNumAno = sLigne.Substring(37, 17);//Récupération du numéro anonyme sur la ligne lu dans le fichier
                        //Si la hashtable ne contient pas de couple avec la valeur du numéro anonyme
                        if (!MyHashNumAnos.ContainsKey(sNumAno))
                        {
                            //On ajoute alors la valeur de la clé et du numéro anonyme dans la hashtable
                            MyHashNumAnos.Add(sNumAno,iNbLig);
                        }
                    }
                }
                // The count is stored on the engine only when the whole file has been read without
                // error.
                Moteur.EntierNbNumAnoDistincts = MyHashNumAnos.Keys.Count;//On valorise la valeur du nombre de numéros anonymes distincts
                return true;
            }
            catch(Exception ex)
            {
                string sMessage="Un problème s'est produit lors du calcul des numéros anonymes distincts. L'erreur est la suivante : ";
                sMessage+=Environment.NewLine+Environment.NewLine+ex.Message;
                MessageBox.Show(sMessage, "PIVOINE - Calcul numéros anonymes distincts", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
