// Stand-in for Aspose.Email: a PST/OST store, kept as a plain ZIP archive.
//
// Layout: the archive root is the message-store root folder (node id 290); every other folder is a
// directory inside its parent's, named after its display name (made file-safe and unique among its
// siblings). Each folder, the root included, has a ".folder" entry of UTF-8 "key=value" lines:
// name (display name), class (container class), nid (node id); the root's also has recordkey (the
// store's 16-byte record key in hex). Each message is an entry "<nid>.eml" in its folder's directory;
// an .eml entry with another name gets a node id when the store is loaded.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Aspose.Email.Exceptions;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class MessageStore
    {
        internal MessageStore(byte[] recordKey)
        {
            Properties = new MapiPropertyCollection();
            // In this stub the store's property collection holds the record key at most, while a
            // store opened with Aspose.Email also carries its other store properties.
            if (recordKey != null) Properties.Add(new MapiProperty(KnownPropertyList.RecordKey, recordKey));
        }

        public MapiPropertyCollection Properties { get; }
    }

    public class PersonalStorage : IDisposable
    {
        internal const uint StoreRootNid = 290, VisibleRootNid = 8514;
        private const string FolderEntry = ".folder";
        private const uint FirstMessageNid = 0x200024, NidStep = 32;
        private readonly TraversalExceptionsCallback _callback;
        private readonly Dictionary<uint, FolderInfo> _folders = new();
        private string _path;
        private ZipArchive _reader;
        private byte[] _recordKey;
        private uint _nextFolderNid, _nextMessageNid;

        public PersonalStorage(TraversalExceptionsCallback callback)
        {
            _callback = callback;
            Store = new MessageStore(null);
        }

        public MessageStore Store { get; private set; }
        public FolderInfo RootFolder => _folders.GetValueOrDefault(VisibleRootNid);

        /// <summary>Opens an existing store for reading and writing; a damaged one throws.</summary>
        public static PersonalStorage FromFile(string path)
        {
            var storage = new PersonalStorage(null);
            if (!storage.Load(path)) throw new InvalidDataException("The store is damaged: " + path);
            return storage;
        }

        /// <summary>Writes a new store holding the message-store root and, under it, the visible root folder.</summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            // This stub ignores the version argument and always writes the same ZIP layout, while
            // Aspose.Email uses it to choose the format of the PST file it creates.
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                WriteEntry(archive, FolderEntry, FolderText("", "", StoreRootNid) + "recordkey=" + Convert.ToHexString(Guid.NewGuid().ToByteArray()) + "\n");
                WriteEntry(archive, "Top of Personal Folders/" + FolderEntry, FolderText("Top of Personal Folders", "", VisibleRootNid));
            }
            return FromFile(path);
        }

        /// <summary>
        /// Reads the folder tree. False when the file is no archive, has no valid root, or has folder
        /// entries that cannot be read (those are reported through the callback and left out).
        /// </summary>
        public bool Load(string path)
        {
            CloseReader();
            _path = path;
            _folders.Clear();
            _recordKey = null;
            Store = new MessageStore(null);
            try
            {
                return Index(Reader); // the archive stays open for reading the messages
            }
            catch (Exception e)
            {
                CloseReader();
                if (e is InvalidDataException) return false;
                throw;
            }
        }

        public FolderInfo GetFolderById(byte[] entryId)
        {
            if (entryId == null || entryId.Length != 24 || _recordKey == null || !entryId.AsSpan(4, 16).SequenceEqual(_recordKey)
                || BinaryPrimitives.ReadUInt32LittleEndian(entryId) != 0)
                throw new ArgumentException("Not a folder entry id of this store", nameof(entryId));
            return _folders.GetValueOrDefault(BinaryPrimitives.ReadUInt32LittleEndian(entryId.AsSpan(20)));
        }

        public MapiMessage ExtractMessage(MessageInfo messageInfo)
            => ArchiveMessages.Read(Reader, messageInfo.EntryName);

        public void Dispose() => CloseReader();

        internal ZipArchive Reader => _reader ??= ZipFile.OpenRead(_path);
        internal TraversalExceptionsCallback Callback => _callback;

        internal string EntryIdString(uint nid)
        {
            var entryId = new byte[24];
            _recordKey.CopyTo(entryId, 4);
            BinaryPrimitives.WriteUInt32LittleEndian(entryId.AsSpan(20), nid);
            return Convert.ToHexString(entryId);
        }

        internal FolderInfo AddFolder(FolderInfo parent, string displayName, string containerClass)
        {
            string baseName = SafeName(displayName), name = baseName;
            for (int n = 2; parent.SubFolders.Any(f => string.Equals(f.Directory, parent.Directory + name + "/", StringComparison.OrdinalIgnoreCase)); n++)
                name = baseName + " (" + n + ")";
            var folder = new FolderInfo(this, _nextFolderNid, parent.Directory + name + "/", displayName, containerClass);
            Write(folder.Directory + FolderEntry, Encoding.UTF8.GetBytes(FolderText(displayName, containerClass, folder.Nid)));
            _nextFolderNid += NidStep;
            parent.SubFolders.Add(folder);
            _folders[folder.Nid] = folder;
            return folder;
        }

        internal void AddMessage(FolderInfo folder, MapiMessage message)
        {
            var eml = new MemoryStream();
            message.Save(eml, SaveOptions.DefaultEml);
            uint nid = NewMessageNid();
            var info = new MessageInfo(this, nid, folder.Directory + nid + ".eml");
            Write(info.EntryName, eml.ToArray());
            folder.Messages.Add(info);
        }

        private bool Index(ZipArchive archive)
        {
            bool intact = true;
            var byDirectory = new Dictionary<string, FolderInfo>(StringComparer.Ordinal);
            foreach (var entry in archive.Entries.Where(e => e.Name == FolderEntry).OrderBy(e => e.FullName.Count(c => c == '/')))
            {
                string directory = entry.FullName[..^FolderEntry.Length];
                try
                {
                    var values = ReadFolderText(entry);
                    var folder = new FolderInfo(this, uint.Parse(values["nid"]), directory, values["name"], values.GetValueOrDefault("class", ""));
                    if (directory.Length == 0)
                    {
                        if (folder.Nid != StoreRootNid) throw new InvalidDataException("The root folder is not the message-store root");
                        _recordKey = Convert.FromHexString(values["recordkey"]);
                        if (_recordKey.Length != 16) throw new InvalidDataException("The record key is not 16 bytes");
                        Store = new MessageStore(_recordKey);
                    }
                    else if (!byDirectory.TryGetValue(directory[..(directory.TrimEnd('/').LastIndexOf('/') + 1)], out var parent))
                        throw new InvalidDataException("The folder has no parent folder");
                    else if (_folders.ContainsKey(folder.Nid))
                        throw new InvalidDataException("The node id is already used");
                    else
                        parent.SubFolders.Add(folder);
                    byDirectory[directory] = folder;
                    _folders[folder.Nid] = folder;
                }
                catch (Exception e) when (e is FormatException || e is KeyNotFoundException || e is InvalidDataException || e is OverflowException)
                {
                    intact = false;
                    _callback?.Invoke(new TraversalAsposeException("Unable to read folder " + entry.FullName, e), entry.FullName);
                }
            }
            if (_recordKey == null) return false;

            _nextFolderNid = Math.Max(_folders.Keys.Max(), VisibleRootNid) + NidStep;
            var unnamed = new List<(FolderInfo, string)>();
            var messageNids = new HashSet<uint>();
            foreach (var entry in archive.Entries.Where(e => ArchiveMessages.IsMessage(e.FullName)))
            {
                string directory = entry.FullName[..(entry.FullName.LastIndexOf('/') + 1)];
                if (!byDirectory.TryGetValue(directory, out var folder)) continue;
                if (uint.TryParse(Path.GetFileNameWithoutExtension(entry.Name), out uint nid) && messageNids.Add(nid))
                    folder.Messages.Add(new MessageInfo(this, nid, entry.FullName));
                else
                    unnamed.Add((folder, entry.FullName));
            }
            _nextMessageNid = messageNids.Count == 0 ? FirstMessageNid : messageNids.Max() + NidStep;
            foreach (var (folder, entryName) in unnamed)
                folder.Messages.Add(new MessageInfo(this, NewMessageNid(), entryName));
            return intact;
        }

        private uint NewMessageNid()
        {
            _nextMessageNid += NidStep;
            return _nextMessageNid - NidStep;
        }

        private void Write(string entryName, byte[] content)
        {
            CloseReader();
            using var archive = ZipFile.Open(_path, ZipArchiveMode.Update);
            using var stream = archive.CreateEntry(entryName).Open();
            stream.Write(content);
        }

        private void CloseReader()
        {
            _reader?.Dispose();
            _reader = null;
        }

        private static string FolderText(string name, string containerClass, uint nid)
            => "name=" + name + "\nclass=" + containerClass + "\nnid=" + nid + "\n";

        private static Dictionary<string, string> ReadFolderText(ZipArchiveEntry entry)
        {
            using var reader = new StreamReader(entry.Open(), Encoding.UTF8);
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.TrimEnd('\r').Split('=', 2))
                .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : throw new FormatException("Not a key=value line: " + pair[0]));
        }

        private static void WriteEntry(ZipArchive archive, string entryName, string text)
        {
            using var stream = archive.CreateEntry(entryName).Open();
            stream.Write(Encoding.UTF8.GetBytes(text));
        }

        private static string SafeName(string displayName)
        {
            var name = new string((displayName ?? "").Select(c => c < ' ' || "/\\:*?\"<>|".Contains(c) ? '_' : c).ToArray()).TrimEnd('.', ' ');
            return name.Length == 0 || name == ".." ? "_" : name;
        }
    }
}
