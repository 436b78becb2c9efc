/*
 * Wraps an Aspose OLM folder as a Folder in the tree. The public constructors all chain to one
 * private constructor that rejects a null Aspose folder, and a child takes its File from its
 * parent. Subfolders and messages are read from the Aspose folder and turned into OlmFolder and
 * Item objects.
 */
using Aspose.Email.Storage.Olm;
using System;
using System.Collections.Generic;

namespace BelsaRel.Outlook
{
    public class OlmFolder : Folder
    {
        public OlmFolder(Aspose.Email.Storage.Olm.OlmFolder asposeFolder) : this(asposeFolder, null, null)
        {
        }

        public OlmFolder(Aspose.Email.Storage.Olm.OlmFolder asposeFolder, OlmFile file) : this(asposeFolder, file, null)
        {
        }

        public OlmFolder(Aspose.Email.Storage.Olm.OlmFolder asposeFolder, OlmFolder parent) : this(asposeFolder, parent?.File, parent)
        {
        }

        private OlmFolder(Aspose.Email.Storage.Olm.OlmFolder asposeFolder, File file, OlmFolder parent) : base(file, parent)
        {
            AsposeFolder = asposeFolder ?? throw new ArgumentNullException(nameof(asposeFolder), "The specified Aspose folder is null");
        }

        public Aspose.Email.Storage.Olm.OlmFolder AsposeFolder { get; protected set; }


        public override string ID
            => null; // OLM does not have folder nodeids

        public override string Name
            => AsposeFolder?.Name;

        /// <summary>
        /// Type is likewise null for every OLM folder.
        /// </summary>
        public override string Type
            => null;

        /// <summary>
        /// -1 marks a missing Aspose folder, which keeps it apart from an empty folder's 0.
        /// </summary>
        public override int ItemCount
            => AsposeFolder != null ? AsposeFolder.MessageCount : -1;


        /// <summary>
        /// Only Aspose OLM folders are accepted; any other object throws ArgumentException.
        /// </summary>
        public override IFolder CreateSubfolder(object asposeFolder)
        {
            if (asposeFolder is Aspose.Email.Storage.Olm.OlmFolder)
            {
                return new OlmFolder(asposeFolder as Aspose.Email.Storage.Olm.OlmFolder, this);
            }

            throw new ArgumentException("Not an OLM folder");
        }

        protected override IEnumerable<object> GetAsposeSubfolders()
            => AsposeFolder.SubFolders;

        protected override IEnumerable<object> EnumerateAsposeItemInfo()
            => AsposeFolder?.EnumerateMessages();

        /// <summary>
        /// Anything other than an OlmMessageInfo yields null rather than an exception.
        /// </summary>
        protected override Item FetchItem(object itemInfo)
        {
            if (itemInfo is OlmMessageInfo)
            {
                return new Item(itemInfo as OlmMessageInfo, this);
            }

            return null;
        }
    }
}
