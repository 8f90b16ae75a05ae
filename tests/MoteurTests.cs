/*
 * Drives the static Moteur through whole runs in a temporary folder that Outils.Preparer sets up
 * as the screens do, then checks the files each step leaves behind. The RPS and RPA tests write
 * the inputs and the files the processing chain would leave in Rep.Wks, call Lancer, then open the
 * saved and exported zips and compare their sorted entry names. Because Moteur and Rep are static,
 * most tests begin with Preparer so the directories, finess, year and period are set anew. Calls
 * expected to fail go through Outils.FermerMessages so any message box they show gets closed.
 */
using System.IO;
using System.IO.Compression;
using Quatevia.Pmsi.Pivoine.Metier;
using Quatevia.Pmsi.Pivoine.Metier.Versionnalisation;
using Xunit;

namespace Tests
{
    public class MoteurTests : TestDossier
    {
        /// <summary>
        /// R is the run root that Preparer produces from finess 123456789, year 2026 and period 11;
        /// expected file names are this root plus an extension.
        /// </summary>
        private const string R = Outils.Racine;

        /// <summary>
        /// Builds a chainage.ano.txt line of 57 characters: 37 blanks, the anonymous number at
        /// offset 37, then FIN.
        /// </summary>
        private static string LigneAno(string numero)
        {
            return new string(' ', 37) + numero + "FIN";
        }

        [Fact]
        public void Lancer_RPS_sauvegarde_signe_et_exporte()
        {
            Outils.Preparer(racine);
            string entrees = racine + "/";
            foreach (string f in new[] { "rps.txt", "anohosp.txt", "hosppmsi.txt" })
                File.WriteAllText(entrees + f, f);
            Moteur.FichierRPS = entrees + "rps.txt";
            Moteur.FichierAnoHosp = entrees + "anohosp.txt";
            Moteur.FichierHospPmsi = entrees + "hosppmsi.txt";
            Moteur.BoolTraitementRPS = true;
            Moteur.ChaineSignatureVersion = "SIGAPP";
            Moteur.NB_RPS_ERRFORMAT = 1;
            Moteur.NB_RPS_HORSPERIODE = 3;
            // These files have generic names; the checks below expect them renamed with the prefix
            // R inside the saved and exported archives.
            foreach (string f in new[] { "rps.rpsa", "rps.ctls", "tra.txt", "sta.txt" })
                File.WriteAllText(Rep.Wks + f, f);
            // Three lines but only two distinct numbers, so the count must come out as 2, not 3,
            // and the .ver file must hold NB_PAT;2.
            File.WriteAllLines(Rep.Wks + "chainage.ano.txt",
                new[] { LigneAno("AAAAAAAAAAAAAAAAA"), LigneAno("BBBBBBBBBBBBBBBBB"), LigneAno("AAAAAAAAAAAAAAAAA") });
            // A log file that the .out.zip is expected to hold under its own name, without the R
            // prefix.
            File.WriteAllText(Rep.Log + "trace.txt", "log");

            Assert.True(Moteur.Lancer());

            Assert.Equal(2, Moteur.EntierNbNumAnoDistincts);
            // The archive name is the root followed by a dot and 14 digits of date and time.
            Assert.Matches(@"^123456789\.2026\.11\.\d{14}$", Moteur.NomArchiveCourante);
            Assert.Equal(new[] { R + ".anohosp.txt", R + ".hosppmsi.txt", R + ".rps.txt" },
                Outils.Entrees(Rep.Sauvegarde + "/" + Moteur.NomArchiveCourante + ".in.zip"));
            // tra.txt is saved here but left out of data.zip below; the ano output is saved as
            // R.ano.
            Assert.Equal(new[] { R + ".ano", R + ".ctls", R + ".rpsa", R + ".sta", R + ".tra.txt", "trace.txt" },
                Outils.Entrees(Rep.Sauvegarde + "/" + Moteur.NomArchiveCourante + ".out.zip"));
            Assert.NotEmpty(Moteur.ChaineSignatureDatim);
            // The .ver file starts with the Datim signature, the application signature set above
            // and the archive name, then the counters, including the two set before Lancer.
            Assert.Equal(new[] { Moteur.ChaineSignatureDatim, "SIGAPP", Moteur.NomArchiveCourante,
                    "NB_PAT;2", "NB_RPS_ERRFORMAT;1", "NB_RPS_HORSPERIODE;3" },
                File.ReadAllLines(Rep.Wks + "sgndatim.ver"));
            using (ZipArchive export = ZipFile.OpenRead(Rep.Export + R + ".rimp.zip"))
            {
                // data.zip inside the export holds the outputs that are sent, plus the signature
                // file.
                using (ZipArchive data = new ZipArchive(export.GetEntry("data.zip").Open()))
                    Assert.Equal(new[] { R + ".ano", R + ".ctls", R + ".rpsa", R + ".sta", "sgndatim.ver" }, Outils.Entrees(data));
                // The header entry records the Datim signature as the archive identifier.
                using (StreamReader entete = new StreamReader(export.GetEntry("archive.txt").Open()))
                    Assert.Contains("ArchiveID=" + Moteur.ChaineSignatureDatim + "\n", entete.ReadToEnd());
            }
        }

        [Fact]
        public void Lancer_RPA_seul_exporte_r3a_et_ctla_sans_patients()
        {
            Outils.Preparer(racine);
            File.WriteAllText(racine + "/rpa.txt", "rpa");
            Moteur.FichierRPA = racine + "/rpa.txt";
            Moteur.BoolTraitementRPA = true;
            File.WriteAllText(Rep.Wks + "rpa.r3a", "r3a");
            File.WriteAllText(Rep.Wks + "rpa.ctla", "ctla");
            // Set to 5 on purpose: without RPS processing the .ver file must still report
            // NB_PAT;0.
            Moteur.EntierNbNumAnoDistincts = 5;

            Assert.True(Moteur.Lancer());

            Assert.Contains("NB_PAT;0", File.ReadAllLines(Rep.Wks + "sgndatim.ver"));
            using (ZipArchive export = ZipFile.OpenRead(Rep.Export + R + ".rimp.zip"))
            using (ZipArchive data = new ZipArchive(export.GetEntry("data.zip").Open()))
                Assert.Equal(new[] { R + ".ctla", R + ".r3a", "sgndatim.ver" }, Outils.Entrees(data));
            // The R-prefixed outputs are removed from Rep.Wks, along with the export folder, so a
            // second Lancer is expected to fail.
            File.Delete(Rep.Wks + R + ".r3a");
            File.Delete(Rep.Wks + R + ".ctla");
            Directory.Delete(Rep.Export, true);
            Assert.False(Outils.FermerMessages(Moteur.Lancer));
        }

        [Fact]
        public void Lancer_echoue_sur_une_ligne_ano_trop_courte()
        {
            Outils.Preparer(racine);
            Moteur.BoolTraitementRPS = true;
            // A single blank line of 53 characters, shorter than the 57 of a LigneAno line, must
            // make Lancer return false.
            File.WriteAllText(Rep.Wks + "chainage.ano.txt", new string(' ', 53) + "\n");

            Assert.False(Outils.FermerMessages(Moteur.Lancer));
        }

        [Fact]
        public void GenererFichierExport_depose_dans_le_dossier_choisi()
        {
            Outils.Preparer(racine);
            // GenererFichierExport copies the named file from Rep.Export into the chosen folder;
            // the matching contents show it is that same file.
            File.WriteAllText(Rep.Export + R + ".rimp.zip", "archive");
            Directory.CreateDirectory(racine + "/depot");

            Assert.True(Moteur.GenererFichierExport(racine + "/depot", R + ".rimp.zip"));
            Assert.Equal("archive", File.ReadAllText(racine + "/depot/" + R + ".rimp.zip"));
            // A folder that does not exist gives false rather than an exception.
            Assert.False(Outils.FermerMessages(() => Moteur.GenererFichierExport(racine + "/absent", R + ".rimp.zip")));
        }

        [Fact]
        public void InitialiserRep_cree_l_arborescence_et_copie_les_references()
        {
            Outils.Preparer(racine);
            // Deleting the base folder checks that InitialiserRep itself recreates it, not just
            // Preparer's earlier call.
            Directory.Delete(Rep.Bd, true);
            Assert.True(Moteur.InitialiserRep());

            foreach (string rep in new[] { Rep.Wks, Rep.WksSauvIn, Rep.WksSauvOut, Rep.WksTmp, Rep.Log,
                Rep.Export, Rep.Ref, Rep.Sys, Rep.Sauvegarde, Rep.Bd })
                Assert.True(Directory.Exists(rep), rep);
            // table.txt was written under Demarrage/ref by Preparer and must be copied into
            // Rep.Ref.
            Assert.Equal("table", File.ReadAllText(Rep.Ref + "table.txt"));
        }

        [Fact]
        public void NettoyageRepAvantTraitement_vide_et_recree_la_base()
        {
            Outils.Preparer(racine);
            string[] reps = { Rep.Wks, Rep.Export, Rep.Log };
            foreach (string rep in reps)
                File.WriteAllText(rep + "ancien.txt", "ancien");
            // A non-empty old base must come back as an empty file.
            File.WriteAllText(Rep.Bd + "pivoine.s3db", "ancienne base");

            Assert.True(Moteur.NettoyageRepAvantTraitement());

            foreach (string rep in reps)
                Assert.Empty(Directory.GetFiles(rep));
            Assert.Equal(0, new FileInfo(Rep.Bd + "pivoine.s3db").Length);
        }

        [Fact]
        public void CalcCtlVersion_signe_les_fichiers_de_demarrage()
        {
            // Every file the signature covers must exist in Rep.Demarrage; each one gets its own
            // name as content.
            string[] noms = { "Ano.xslt", "Quatevia.Common.ePmsiInfo.dll", "Quatevia.Common.Log.dll",
                "Quatevia.Commun.ParametrageRepertoire.dll", "Quatevia.ePOP3.dll", "Quatevia.ePOP3.Interface.Client.dll",
                "Quatevia.Network.dll", "Quatevia.Pmsi.Pivoine.Metier.dll", "Quatevia.Tools.dll", "Quatevia.Windows.Forms.dll",
                "atihutils.dll", "QuateviaZipNetLib.dll", "COMMON.dll", "ControlIntegrite.dll", "crcmagic.dll", "Ctla.xslt",
                "Ctls.xslt", "DAL.dll", "DOMAINE.dll", "Etape1Cs.dll", "GestionArchivePOP.dll", "log4net.dll", "PIVOINE.exe",
                "SERVICE.dll", "System.Data.SQLite.dll", "verifCRC.dll", "ZipForge2003.dll" };
            Rep.Demarrage = racine;
            foreach (string nom in noms)
                File.WriteAllText(racine + "/" + nom, nom);

            string signature = SignatureApplication.CalcCtlVersion();

            Assert.NotEmpty(signature);
            // The same files give the same signature; changing one character of PIVOINE.exe must
            // change it.
            Assert.Equal(signature, SignatureApplication.CalcCtlVersion());
            File.WriteAllText(racine + "/PIVOINE.exe", "PIVOINE.exf");
            Assert.NotEqual(signature, SignatureApplication.CalcCtlVersion());
            File.Delete(racine + "/log4net.dll");
            // With one file missing, CalcCtlVersion is expected to return an empty string after
            // showing a message.
            Assert.Equal("", Outils.FermerMessages(SignatureApplication.CalcCtlVersion));
        }
    }
}
