// Stand-in for Aspose.Email: reading the .eml entries of the ZIP archives that stand in for PST, OST and OLM files.
using System;
using System.IO;
using System.IO.Compression;
using Aspose.Email.Exceptions;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email.Storage
{
    internal static class ArchiveMessages
    {
        internal static bool IsMessage(string entryName)
            => entryName.EndsWith(".eml", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// True when the entry parses as a message; otherwise the failure goes to the callback (if
        /// any) and the entry is skipped.
        /// </summary>
        internal static bool CanRead(ZipArchive archive, string entryName, string itemId, TraversalExceptionsCallback callback)
        {
            try
            {
                using var stream = Open(archive, entryName);
                MimeMessage.Load(stream).Dispose();
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidDataException || e is FileNotFoundException)
            {
                callback?.Invoke(new TraversalAsposeException("Unable to read message " + itemId, e), itemId);
                return false;
            }
        }

        internal static MapiMessage Read(ZipArchive archive, string entryName)
        {
            using var stream = Open(archive, entryName);
            return MapiMessage.Load(stream, new EmlLoadOptions());
        }

        private static Stream Open(ZipArchive archive, string entryName)
            => (archive.GetEntry(entryName) ?? throw new FileNotFoundException("No such message in the archive", entryName)).Open();
    }
}
