// Stand-in for Aspose.Email: the licence class. It refuses every key.
using System;
using System.IO;

namespace Aspose.Email
{
    public class License
    {
        /// <summary>No licence file is valid for the stand-in, so this always throws.</summary>
        public void SetLicense(string licenseName) => Refuse();

        /// <summary>No licence key is valid for the stand-in, so this always throws.</summary>
        public void SetLicense(Stream stream) => Refuse();

        private static void Refuse()
            => throw new InvalidOperationException("The licence was refused: this build uses a stand-in mail library that accepts no licence");
    }
}
