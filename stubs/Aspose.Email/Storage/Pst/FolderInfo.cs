// Stand-in for Aspose.Email: a folder and a message entry of a PST/OST store (see PersonalStorage for the ZIP layout).
using System.Collections.Generic;
using System.Linq;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public class FolderInfo
    {
        private readonly PersonalStorage _storage;

        internal FolderInfo(PersonalStorage storage, uint nid, string directory, string displayName, string containerClass)
        {
            _storage = storage;
            Nid = nid;
            Directory = directory;
            DisplayName = displayName;
            ContainerClass = containerClass;
        }

        public string EntryIdString => _storage.EntryIdString(Nid);
        public string DisplayName { get; }
        public string ContainerClass { get; }
        public int ContentCount => Messages.Count;

        internal uint Nid { get; }
        internal string Directory { get; }
        internal List<FolderInfo> SubFolders { get; } = new();
        internal List<MessageInfo> Messages { get; } = new();

        public List<FolderInfo> GetSubFolders() => SubFolders.ToList();

        /// <summary>
        /// Lazily yields the messages present when the walk starts; one that cannot be parsed is
        /// reported through the store's callback and skipped.
        /// </summary>
        public IEnumerable<MessageInfo> EnumerateMessages()
        {
            foreach (var message in Messages.ToList())
            {
                if (ArchiveMessages.CanRead(_storage.Reader, message.EntryName, message.EntryIdString, _storage.Callback))
                    yield return message;
            }
        }

        /// <summary>Adds a mail folder (class IPF.Note) and writes it to the store at once.</summary>
        public FolderInfo AddSubFolder(string name) => _storage.AddFolder(this, name, "IPF.Note");

        /// <summary>Adds the message as EML and writes it to the store at once.</summary>
        public void AddMessage(MapiMessage message) => _storage.AddMessage(this, message);
    }

    public class MessageInfo
    {
        private readonly PersonalStorage _storage;
        private readonly uint _nid;

        internal MessageInfo(PersonalStorage storage, uint nid, string entryName)
        {
            _storage = storage;
            _nid = nid;
            EntryName = entryName;
        }

        public string EntryIdString => _storage.EntryIdString(_nid);
        internal string EntryName { get; }
    }
}
