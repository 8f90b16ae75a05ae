// Stand-in for ControlIntegrite (the integrity signature library, not served by any registry):
// only the member that src/ calls.
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UtilPOP
{
    public static class ControlIntegrite
    {
        /// <summary>
        /// Hex digest of the contents of the listed files, read in the order given.
        /// A missing file throws.
        /// </summary>
        public static string CalculVersion(string[] fichiers)
        {
            using (SHA1 sha = SHA1.Create())
            {
                foreach (string fichier in fichiers)
                {
                    byte[] contenu = File.ReadAllBytes(fichier);
                    sha.TransformBlock(contenu, 0, contenu.Length, null, 0);
                }
                sha.TransformFinalBlock(new byte[0], 0, 0);
                StringBuilder hex = new StringBuilder();
                foreach (byte b in sha.Hash)
                    hex.Append(b.ToString("X2"));
                return hex.ToString();
            }
        }
    }
}
