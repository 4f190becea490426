using System;
using System.Security.Cryptography;
using System.Text;

namespace DorteTia.Toolkit.Standard.Helpers
{
    public static class CryptHelper
    {
        /// <summary>
        /// Déchiffre un texte envoyé par l'API : en base 64, le vecteur d'initialisation (16 octets) puis le
        /// texte UTF-8 chiffré en AES-256-CBC, la clé AES étant le SHA-256 de la clé donnée.
        /// </summary>
        public static string DecryptString(string text, string key)
        {
            var data = Convert.FromBase64String(text);
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                var iv = new byte[16];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }
    }
}
