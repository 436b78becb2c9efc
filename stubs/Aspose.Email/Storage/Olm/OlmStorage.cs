// Stand-in for Aspose.Email: an OLM file, read as a plain ZIP archive: top-level directories are the root folders, nested directories subfolders, .eml entries messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aspose.Email.Exceptions;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Olm
{
    public class OlmStorage : IDisposable
    {
        private readonly TraversalExceptionsCallback _callback;
        private readonly List<OlmFolder> _roots = new();
        private ZipArchive _archive;

        public OlmStorage(TraversalExceptionsCallback callback)
            => _callback = callback;

        /// <summary>Reads the folder tree; false when the file is no ZIP archive.</summary>
        public bool Load(string path)
        {
            Dispose();
            _roots.Clear();
            try
            {
                _archive = ZipFile.OpenRead(path);
            }
            catch (InvalidDataException)
            {
                return false;
            }
            foreach (var entry in _archive.Entries)
            {
                var parts = entry.FullName.Replace('\\', '/').Split('/');
                List<OlmFolder> siblings = _roots;
                OlmFolder folder = null;
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    if (parts[i].Length == 0) continue;
                    folder = siblings.Find(f => f.Name == parts[i]);
                    if (folder == null) siblings.Add(folder = new OlmFolder(this, parts[i]));
                    siblings = folder.SubFolders;
                }
                // Only entries ending in .eml become messages, and an entry at the archive root,
                // outside every folder, is dropped; Aspose.Email reads the OLM file's own item
                // format instead.
                if (folder != null && ArchiveMessages.IsMessage(parts[^1]))
                    folder.Messages.Add(new OlmMessageInfo(entry.FullName));
            }
            return true;
        }

        public List<OlmFolder> GetFolders() => _roots.ToList();

        public MapiMessage ExtractMapiMessage(OlmMessageInfo messageInfo)
            => ArchiveMessages.Read(_archive, messageInfo.EntryName);

        public void Dispose()
        {
            _archive?.Dispose();
            _archive = null;
        }

        internal bool CanRead(OlmMessageInfo message)
            => ArchiveMessages.CanRead(_archive, message.EntryName, message.EntryName, _callback);
    }

    public class OlmFolder
    {
        private readonly OlmStorage _storage;

        internal OlmFolder(OlmStorage storage, string name)
        {
            _storage = storage;
            Name = name;
        }

        public string Name { get; }
        public int MessageCount => Messages.Count;
        public List<OlmFolder> SubFolders { get; } = new();
        internal List<OlmMessageInfo> Messages { get; } = new();

        /// <summary>Lazily yields the folder's messages; one that cannot be parsed is reported through the callback and skipped.</summary>
        public IEnumerable<OlmMessageInfo> EnumerateMessages()
            => Messages.Where(_storage.CanRead);
    }

    public class OlmMessageInfo
    {
        internal OlmMessageInfo(string entryName)
            => EntryName = entryName;

        internal string EntryName { get; }
    }
}
