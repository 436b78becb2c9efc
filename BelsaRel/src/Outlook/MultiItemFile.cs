using Aspose.Email.Exceptions;
using System.Collections.Generic;
using BelsaRel.Tools;
using System.Collections.ObjectModel;
using System;

namespace BelsaRel.Outlook
{
    // Only base for File objects that can hold potentially multiple items, including Contacts, Tasks, and Emails.
    // Eg. PST, OST, MBOX, OLM

    public abstract class MultiItemFile : File, IFolderContainer, IDisposable
    {
        /// <summary>
        /// Both queues exist from construction, so handlers can enqueue during the open that
        /// derived constructors perform.
        /// </summary>
        protected MultiItemFile(string filePath) : base(filePath)
        {
            TraversalExceptions = new Queue<Exception>();
            LoadExceptions = new Queue<Exception>();
        }


        // To collect errors on processing of a folder's immediate items.
        // Public but has private set so that everybody can access it, but nobody other than this class can update it
        public Queue<Exception> TraversalExceptions { get; private set; }

        // To collect errors encountered during loading of the file.
        // Public but has private set so that everybody can access it, but nobody other than this class can update it
        public Queue<Exception> LoadExceptions { get; private set; }

        // Whether or not loading was successful because the file is corrupt.
        // Public but has protected set so that everybody can access it, but only this class and its derived classes can update it
        public bool IsCorrupt { get; protected set; }


        public abstract ReadOnlyCollection<IFolder> GetFolders(FolderTreeOptions folderTreeOptions);

        /// <summary>
        /// Default listing walks the whole tree, including the starting folder and hidden folders.
        /// </summary>
        public ReadOnlyCollection<IFolder> GetFolders()
        {
            // Usually the root-most folder is not the same as the search folder of a PST file, and does not require
            // go get searched.  Subfolders are only searched once the search folder is found.

            var folderTreeOptions = new FolderTreeOptions(true, true, true);

            return GetFolders(folderTreeOptions);
        }

        public abstract void Dispose();


        /// <summary>
        /// Whether an error is filed as a load or a traversal error depends only on IsOpen at the
        /// time of the callback, so IsOpen must stay false until Load has returned.
        /// </summary>
        protected void LoadAndTraversalExceptionHandler(TraversalAsposeException asposeException)
        {
            // During Load operation
            if (IsOpen == false)
            {
                var loadException = new Exception("Error loading item", asposeException);
                LoadExceptions.Enqueue(loadException);
            }

            // During search operation
            else
            {
                // These will always be for a particular item search failed on
                var listException = new Exception("Error processing item", asposeException);
                TraversalExceptions.Enqueue(listException);
            }
        }
    }
}
