/*
 * Produces an MD5 digest of a string or of a file's text, written as 32 uppercase hex characters.
 */
using System;
using System.Linq;
using System.Text;

namespace ET9300Utilities.SystemFunctions
{
    /// <summary>
    /// Functions to create Hash based on input information
    /// </summary>
    public static class Hash
    {
        public static string CreateHashFromFile(string file)
        {
            if(string.IsNullOrEmpty(file))
            {
                throw new ArgumentNullException("file");
            }
            if(!System.IO.File.Exists(file))
            {
                throw new System.IO.FileNotFoundException(string.Format("The file '{0}' does not exist", file));
            }
            using (var fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // The reader decodes the file as text, so the hash is taken over the decoded
                // characters and not over the raw file bytes.
                using(System.IO.TextReader tr = new System.IO.StreamReader(fs))
                {
                    return CreateHashFromString(tr.ReadToEnd());
                }
            }
        }

        public static string CreateHashFromString(string Text)
        {
            using var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // ASCII encoding writes each character outside ASCII as '?' before hashing.
            var bytes = System.Text.Encoding.ASCII.GetBytes(Text);

            var sb = new System.Text.StringBuilder(bytes.Length);

            var hash = md5.ComputeHash(bytes);
            for (int i = 0; i < hash.Length; i++)
            {
                // Each of the 16 digest bytes becomes two hex digits; for example, 0x0A gives
                // "0A".
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
