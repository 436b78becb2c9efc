/*
 * Turns an encoded license string into a license key for the subclass's SetLicenseKey, and holds
 * the exiting and licensed flags. DoubleDecode decodes twice, first with the lower-cased SHA-1
 * hash text of the key and then with the key itself.
 */
namespace BelsaRel.BridgeApp
{
    public abstract class Api
    {
        public bool IsExiting { get; private set; }
        public bool IsLicensed { get; protected set; }

        public virtual void Exit()
        {
            IsExiting = true;
        }

        public abstract void SetLicenseKey(string licenseKey);

        /// <summary>
        /// Cli passes the client process mutex name as decryptionKey; a null or empty key leaves
        /// the text unchanged.
        /// </summary>
        public void SetLicenseKey(string encryptedLicenseKey, string decryptionKey)
        {
            string licenseKey = DoubleDecode(encryptedLicenseKey, decryptionKey);
            SetLicenseKey(licenseKey);
        }

        /// <summary>
        /// Example with length 10: chunks of 3, 3 and 4 characters are each ciphered, then joined
        /// in the order second, first, third.
        /// </summary>
        private static string Decode(string input, string key)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(key))
            {
                return input;
            }

            int inputLength = input.Length;
            if (inputLength <= 5)
            {
                return BelsaRel.Tools.Encryption.XorCipher(input, key);
            }

            int chunkLength = inputLength / 3;
            string chunk1 = input.Substring(0, chunkLength);
            string chunk2 = input.Substring(chunkLength, chunkLength);
            string chunk3 = input.Substring(chunkLength * 2);
            return BelsaRel.Tools.Encryption.XorCipher(chunk2, key) + BelsaRel.Tools.Encryption.XorCipher(chunk1, key) + BelsaRel.Tools.Encryption.XorCipher(chunk3, key);
        }

        private static string DoubleDecode(string input, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return input;
            }
            string hashedKey = BelsaRel.Tools.Encryption.CreateAsciiSha1Hash(key).ToLower();
            return Decode(Decode(input, hashedKey), key);
        }
    }
}
