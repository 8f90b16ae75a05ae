/*
 * Checks the Util helpers one at a time against small files in the test's temporary folder. The
 * normalisation tests build fixed-width lines with Ligne, run them through Normaliser, which
 * writes them to entree.txt and reads sortie.txt back, and compare the result with the expected
 * recut lines. The other tests cover the period and date checks, the culture-independent date-time
 * string, and the copy, move, delete and concatenation helpers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Quatevia.Pmsi.Pivoine.Metier;
using Quatevia.Pmsi.Pivoine.Metier.Utilite;
using Xunit;

namespace Tests
{
    public class UtilTests : TestDossier
    {
        /// <summary>
        /// Ligne de la longueur donnée, blanche hors des champs placés à leur position
        /// </summary>
        private static string Ligne(int longueur, params object[] positionsEtChamps)
        {
            char[] ligne = new string(' ', longueur).ToCharArray();
            // Arguments come in pairs, offset then text: Ligne(10, 2, "ab") gives two blanks, ab,
            // then six blanks. A text that runs past the length throws.
            for (int i = 0; i < positionsEtChamps.Length; i += 2)
                ((string)positionsEtChamps[i + 1]).CopyTo(0, ligne, (int)positionsEtChamps[i], ((string)positionsEtChamps[i + 1]).Length);
            return new string(ligne);
        }

        private string[] Normaliser(Action<string, string, string> miseEnNormalisation, params string[] lignes)
        {
            File.WriteAllLines(racine + "/entree.txt", lignes);
            miseEnNormalisation(racine + "/entree.txt", racine + "/sortie.txt", "");
            return File.ReadAllLines(racine + "/sortie.txt");
        }

        [Fact]
        public void RecuperePeriode_met_en_place_la_racine()
        {
            Moteur.ChaineNoFiness = "123456789";
            ComboBox annee = new ComboBox { Text = "2026" };
            ComboBox periode = new ComboBox();
            periode.Items.AddRange(new object[] { "Janvier", "Février", "Mars" });
            // Index 2 (Mars) becomes month 3 in the root 123456789.2026.3.
            periode.SelectedIndex = 2;

            Assert.True(Util.RecuperePeriode(annee, periode));
            Assert.Equal("123456789.2026.3", Moteur.ChaineRacineNomTraitement);
            // A blank year makes RecuperePeriode fail.
            annee.Text = " ";
            Assert.False(Util.RecuperePeriode(annee, periode));
        }

        [Fact]
        public void MiseEnNormalisation_recadre_les_champs_H03_et_garde_les_autres_lignes()
        {
            // On an H03 line, the text fields at 21 and 41 are trimmed and upper-cased in place,
            // and the four-character fields at 105 and 158 are right-aligned, so 12 followed by
            // two blanks becomes two blanks then 12.
            string h03 = Ligne(170, 0, "H03", 21, "  rss", 41, "  ipp", 105, "12  ", 158, "7   ");
            string[] sortie = Normaliser(Util.MiseEnNormalisation, h03, "XYZ autre ligne", "");

            Assert.Equal(Ligne(170, 0, "H03", 21, "RSS", 41, "IPP", 105, "  12", 158, "   7"), sortie[0]);
            // Lines other than H03 are only upper-cased, and an empty line stays empty.
            Assert.Equal(new[] { "XYZ AUTRE LIGNE", "" }, new[] { sortie[1], sortie[2] });
        }

        [Fact]
        public void MiseEnNormalisationHPP_et_ANOHOSP_recadrent_leurs_champs()
        {
            // In both layouts each field is left-trimmed and upper-cased at its own offset, so
            // three blanks then num at 37 becomes NUM at 37.
            Assert.Equal(new[] { Ligne(45, 0, "UM1", 20, "UM2", 40, "RESTE") },
                Normaliser(Util.MiseEnNormalisationHPP, Ligne(45, 0, "  um1", 20, " um2", 40, "reste")));
            Assert.Equal(new[] { Ligne(60, 0, "ANO", 37, "NUM", 57, "FIN") },
                Normaliser(Util.MiseEnNormalisationANOHOSP, Ligne(60, 0, "ano", 37, "   num", 57, "fin")));
        }

        [Fact]
        public void IsDate_refuse_un_jour_inexistant()
        {
            // Strings are day, month, year: 29 February exists in 2024 but not in 2026.
            Assert.True(Util.IsDate("29022024"));
            Assert.False(Util.IsDate("29022026"));
        }

        [Fact]
        public void ControlePeriode_accepte_des_dates_egales_et_refuse_un_debut_apres_la_fin()
        {
            Assert.True(Util.ControlePeriode("01012026", "01012026"));
            Assert.False(Util.ControlePeriode("02012026", "01012026"));
            // A start date that is not a real day fails even though it would come before the end.
            Assert.False(Util.ControlePeriode("30022026", "01032026"));
        }

        [Fact]
        public void CalculChaineDateHeureTraitement_ne_depend_pas_de_la_culture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Une culture qui met l'année en premier (yyyy/MM/dd)
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
            try
            {
                string chaine = Util.CalculChaineDateHeureTraitement();
                Assert.Equal(14, chaine.Length);
                Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), chaine);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CopieFichier_et_Rename()
        {
            string source = racine + "/source.txt", copie = racine + "/copie.txt", deplace = racine + "/deplace.txt";
            File.WriteAllText(source, "contenu");
            // copie.txt already exists, so the first call checks that CopieFichier overwrites it.
            File.WriteAllText(copie, "ancien");

            Assert.True(Util.CopieFichier(source, copie));
            Assert.Equal("contenu", File.ReadAllText(copie));
            // A missing source gives false rather than an exception.
            Assert.False(Util.CopieFichier(racine + "/absent.txt", copie));
            Assert.True(Util.Rename(source, deplace));
            Assert.False(File.Exists(source));
            Assert.Equal("contenu", File.ReadAllText(deplace));
        }

        [Fact]
        public void SupprimeFichiers_et_SuppressionFichiersTemporaires()
        {
            Directory.CreateDirectory(racine + "/dossier");
            File.WriteAllText(racine + "/dossier/a.txt", "a");
            File.WriteAllText(racine + "/etape1.log", "temporaire");
            File.WriteAllText(racine + "/fich1.ssp", "temporaire");
            File.WriteAllText(racine + "/garde.txt", "garde");

            Util.SupprimeFichiers(racine + "/dossier");
            // etape1.log and fich1.ssp count as temporary files, while garde.txt and the subfolder
            // stay.
            Util.SuppressionFichiersTemporaires(racine);

            Assert.Empty(Directory.GetFiles(racine + "/dossier"));
            Assert.Equal(new[] { racine + "/garde.txt" }, Directory.GetFiles(racine));
        }

        [Fact]
        public void ConcatFic_et_TestFichierVide()
        {
            File.WriteAllText(racine + "/un.txt", "un");
            File.WriteAllText(racine + "/vide.txt", "");
            using (StreamWriter sw = new StreamWriter(racine + "/concat.txt"))
            {
                Util.ConcatFic(racine + "/un.txt", sw);
                // A missing file is skipped without throwing, and the two copies of un.txt end up
                // on separate lines.
                Util.ConcatFic(racine + "/absent.txt", sw);
                Util.ConcatFic(racine + "/un.txt", sw);
            }

            Assert.Equal(new[] { "un", "un" }, File.ReadAllLines(racine + "/concat.txt"));
            // An empty file is reported as empty, and a file with content is not.
            Assert.True(Util.TestFichierVide(racine + "/vide.txt"));
            Assert.False(Util.TestFichierVide(racine + "/un.txt"));
        }
    }
}
