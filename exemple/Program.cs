using System;
using System.IO;
using Quatevia.Pmsi.Pivoine.Metier;
using Quatevia.Pmsi.Pivoine.Metier.Versionnalisation;

namespace Exemple
{
    /// <summary>
    /// Fin d'un traitement comme la mènent les écrans du programme, la chaîne de traitement mise à part
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 7)
            {
                Console.WriteLine("Usage : Exemple.exe demarrage travail fichiers depot finess annee periode");
                return 2;
            }
            // Chemins complets : sous Mono, MONO_IOMAP ne traduit les \ que dans un chemin complet
            string repFichiers = Path.GetFullPath(args[2]);
            Rep.Demarrage = Path.GetFullPath(args[0]);
            Rep.Travail = Path.GetFullPath(args[1]);
            Rep.Sauvegarde = Rep.Travail + "\\sauvegarde";
            if (!Moteur.Initialiser(args[4], args[5], args[6]) || !Moteur.InitialiserRep() || !Moteur.NettoyageRepAvantTraitement())
            {
                return 1;
            }
            Moteur.ChaineSignatureVersion = SignatureApplication.CalcCtlVersion();
            Moteur.FichierRPS = Path.Combine(repFichiers, "rps.txt");
            Moteur.FichierAnoHosp = Path.Combine(repFichiers, "anohosp.txt");
            Moteur.FichierHospPmsi = Path.Combine(repFichiers, "hosppmsi.txt");
            Moteur.FichierRPA = Path.Combine(repFichiers, "rpa.txt");
            Moteur.BoolTraitementRPS = File.Exists(Moteur.FichierRPS);
            Moteur.BoolTraitementRPA = File.Exists(Moteur.FichierRPA);

            // Les résultats de la chaîne de traitement (rps.rpsa, rps.ctls, chainage.ano.txt, ...) sont lus dans Rep.Wks
            foreach (string fichier in Directory.GetFiles(repFichiers))
            {
                File.Copy(fichier, Rep.Wks + Path.GetFileName(fichier), true);
            }

            string nomFic = Moteur.ChaineRacineNomTraitement + ".rimp.zip";
            if (!Moteur.Lancer() || !Moteur.GenererFichierExport(args[3], nomFic))
            {
                return 1;
            }
            Console.WriteLine("Racine : " + Moteur.ChaineRacineNomTraitement);
            Console.WriteLine("Numéros anonymes distincts : " + Moteur.EntierNbNumAnoDistincts);
            Console.WriteLine("Signature Datim : " + Moteur.ChaineSignatureDatim);
            Console.WriteLine("Fichier déposé : " + Path.Combine(args[3], nomFic));
            return 0;
        }
    }
}
