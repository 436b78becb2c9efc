/*
 * Opens an OLM archive read-only at construction and exposes its folder trees. Loading runs
 * through an Aspose OlmStorage whose error callback feeds LoadAndTraversalExceptionHandler. While
 * IsOpen is still false those errors land in LoadExceptions, and afterwards in
 * TraversalExceptions. GetFolders builds the root folders through SiblingFolders and concatenates
 * each root's tree into one flat list.
 */
using Aspose.Email.Exceptions;
using Aspose.Email.Storage.Olm;
using BelsaRel.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelsaRel.Outlook
{
    public class OlmFile : MultiItemFile
    {
        /// <summary>
        /// Opening happens in the constructor, so a missing or unreadable file throws here and
        /// every constructed instance has already been loaded.
        /// </summary>
        public OlmFile(string filePath) : base(filePath)
        {
            Format = FileFormat.Olm;
            OpenAsReadOnly();
        }

        public OlmStorage AsposeFile { get; private set; }


        public static string Extension
            => ".olm";


        public override ReadOnlyCollection<IFolder> GetFolders(FolderTreeOptions folderTreeOptions)
        {
            try
            {
                // AsposeFile is null after Dispose. In that case, as when there are no roots, the
                // method returns null rather than an empty list.
                if (AsposeFile != null)
                {
                    var roots = GetRootFolders();
                    if (roots != null)
                    {
                        // Start foldering
                        var folders = new List<IFolder>();
                        foreach (var root in roots)
                        {
                            // A root whose tree fails is skipped silently, so the result can hold
                            // fewer trees than the file has roots.
                            try
                            {
                                // Processed the whole tree of this particular root
                                if (root != null)
                                {
                                    var rootTree = root.GetTree(folderTreeOptions);
                                    if (rootTree != null)
                                    {
                                        folders.AddRange(rootTree);
                                    }
                                }
                            }
                            catch { } // Ignore if this one doesn't work -- carry on with next one
                        }
                        return folders.AsReadOnly();
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                throw new Exception("Unable to retrieve folders", e);
            }
        }

        /// <summary>
        /// Clearing the reference makes later GetFolders calls return null, and a second Dispose
        /// does nothing.
        /// </summary>
        public override void Dispose()
        {
            AsposeFile?.Dispose();
            AsposeFile = null;
        }

        private ReadOnlyCollection<IFolder> GetRootFolders()
        {
            try
            {
                var siblings = new SiblingFolders(AsposeFile.GetFolders(), this);
                return siblings.Collect();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to retrieve root folders", e);
            }
        }

        protected override void OpenAsReadOnly()
        {
            Tools.File.ThrowIfDoesNotExist(Path);
            try
            {
                var errorHandler = new TraversalExceptionsCallback((exception, id) => LoadAndTraversalExceptionHandler(exception));
                AsposeFile = new OlmStorage(errorHandler);
                // If Load returns false, the file is marked corrupt but still counts as open, so
                // callers can inspect IsCorrupt and LoadExceptions.
                IsCorrupt = !AsposeFile.Load(Path);
                IsOpen = true;
            }
            catch (Exception e)
            {
                // On failure all state is reset, so the object never reports being open over a
                // half-built storage.
                AsposeFile = null;
                IsOpen = false;
                IsCorrupt = false;

                throw new Exception("Unable to open file at: " + Path, e);
            }
        }
    }
}
