using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Quatevia.Pmsi.Pivoine.Metier;
using Xunit;

// Moteur et Rep sont statiques : les tests ne tournent pas en parallèle
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Dossier temporaire propre à chaque test, supprimé à la fin
    /// </summary>
    public abstract class TestDossier : IDisposable
    {
        protected readonly string racine = Path.Combine(Path.GetTempPath(), "pivoine" + Guid.NewGuid().ToString("N"));

        protected TestDossier()
        {
            Directory.CreateDirectory(racine);
        }

        public void Dispose()
        {
            Directory.Delete(racine, true);
        }
    }

    static class Outils
    {
        public const string Racine = "123456789.2026.11";

        /// <summary>
        /// Met en place un traitement comme les écrans : répertoires, initialisation, nettoyage
        /// </summary>
        public static void Preparer(string racine)
        {
            Rep.Demarrage = racine + "/demarrage";
            Directory.CreateDirectory(Rep.Demarrage + "/ref");
            File.WriteAllText(Rep.Demarrage + "/ref/table.txt", "table");
            Rep.Travail = racine + "/travail";
            Rep.Sauvegarde = racine + "/travail/sauvegarde";
            Assert.True(Moteur.Initialiser("123456789", "2026", "11"));
            Assert.True(Moteur.InitialiserRep());
            Assert.True(Moteur.NettoyageRepAvantTraitement());
        }

        /// <summary>
        /// Appelle en fermant les MessageBox que l'appel affiche
        /// </summary>
        public static T FermerMessages<T>(Func<T> appel)
        {
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        f.Close();
                };
                timer.Start();
                return appel();
            }
        }

        public static string[] Entrees(ZipArchive zip)
        {
            return zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        public static string[] Entrees(string fichierZip)
        {
            using (ZipArchive zip = ZipFile.OpenRead(fichierZip))
                return Entrees(zip);
        }
    }
}
