using System;
using System.Security.Cryptography;
using System.Text;

namespace BelsaRel.Tools
{
    public static class Encryption
    {
        /// <summary>
        /// XORs each character with the key, the key being repeated as often as needed, so the same
        /// call both encodes and decodes.
        /// </summary>
        public static string XorCipher(string input, string key)
        {
            var output = new StringBuilder(input.Length);
            for (int index = 0; index < input.Length; index++)
            {
                output.Append((char)(input[index] ^ key[index % key.Length]));
            }
            return output.ToString();
        }
        /// <summary>
        /// Hex (upper case) of the SHA-1 hash of the text's ASCII bytes
        /// </summary>
        public static string CreateAsciiSha1Hash(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes(text)));
        }
        /// <summary>
        /// Hex (upper case) of the MD5 hash of the text's UTF-8 bytes
        /// </summary>
        public static string CreateMd5Hash(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
