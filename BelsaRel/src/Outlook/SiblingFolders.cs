using Aspose.Email.Storage.Olm;
using System;
using System.Collections.Generic;
using BelsaRel.Outlook;
using System.Linq;
using BelsaRel.Tools;
using System.Collections.ObjectModel;

namespace BelsaRel.Outlook
{
    // This class takes care of creating the ordered nesting of the folders.
    //
    // When first created, it handles the child folders of a particular tree node.  These can include hidden ones that
    // must be ignored and retained as the parents of child folders that are not hidden themselves.
    //
    // When the first level of children is thusly handled for a tree node, subsequent levels of children are processed by
    // this class when the tree itself calls through to the IFolderContainer interface to create a tree node on its behalf.
    //
    // When IFolderContainer calls through to this class, it is only attempting to handle the children one level down, thus it
    // does call through to its own level of children, it only has to handle its immediate children.
    //
    // The handling of the immediate children involves traversing the tree API of the file up to the immediate parent, and
    // finding the appropriate branch at the parent's level and taking the appropriate child (there may be multiple children).
    // This then represents a string of pearls with the parent at the one end, and the children on the other end.  Each child
    // encapsulates its own branch of siblings below, this avoids needing backtracking or lodging in memory the entire tree.
    //
    // The tree API uses generic objects returned by Aspose to represent the Aspose folder itself, with no other consistent
    // meta data.  Each folder type is handled by a different method based on the C# type of object returned by the tree API.
    // To facilitate this in an OO and reusable manner, a method is passed in by calling code to this class to assist it.

    public class SiblingFolders
    {
        public SiblingFolders(IEnumerable<object> asposeSiblings, IFolder parent)
        {
            // Children of an existing folder are built by that folder's own CreateSubfolder, so
            // the concrete folder type follows the parent.
            FolderCreationMethod folderCreator = (asposeFolder, folderContainer) => (folderContainer as IFolder).CreateSubfolder(asposeFolder);
            CreateSiblings(asposeSiblings, parent, folderCreator);
        }

        public SiblingFolders(List<Aspose.Email.Storage.Olm.OlmFolder> asposeRootSiblings, OlmFile file)
        {
            // OLM roots have no parent folder, so they are attached directly to the file.
            FolderCreationMethod folderCreator = (asposeFolder, folderContainer) => new OlmFolder(asposeFolder as Aspose.Email.Storage.Olm.OlmFolder, folderContainer as OlmFile);
            CreateSiblings(asposeRootSiblings, file, folderCreator);
        }


        private List<IFolder> Folders { get; set; }


        public ReadOnlyCollection<IFolder> Collect()
            => Folders?.AsReadOnly();

        private void CreateSiblings(IEnumerable<object> asposeSiblings, IFolderContainer folderContainer, FolderCreationMethod folderCreationMethod)
        {
            try
            {
                // Cleared first so a failed rebuild never leaves the previous siblings visible.
                Folders = null;

                // With no input, Folders stays null and Collect returns null rather than an empty
                // list.
                if (asposeSiblings != null && asposeSiblings.Count() > 0)
                {
                    Folders = new List<IFolder>();
                    foreach (var asposeFolder in asposeSiblings)
                    {
                        try
                        {
                            if (asposeFolder != null)
                            {
                                // A folder whose creation throws is dropped, so the result may be
                                // shorter than the input.
                                var folder = folderCreationMethod(asposeFolder, folderContainer);
                                Folders.Add(folder);
                            }
                        }
                        catch { } // Skip over any problematic folders, so that the rest will still be added
                    }

                    EnsureUniqueNames();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to create sibling folders", e);
            }
        }

        /// <summary>
        /// The first occurrence keeps its name; later duplicates get "_01", "_02" and so on. For
        /// example Inbox, Inbox, Inbox becomes Inbox, Inbox_01, Inbox_02.
        /// </summary>
        private void EnsureUniqueNames()
        {
            var names = Folders?.Select(f => f.Name).ToList();
            if (names == null)
            {
                return;
            }

            // Starts at 1 because the first name is always unique among those before it.
            for (var index = 1; index < names.Count; index++)
            {
                var nameIsUnique = names.IndexOf(names[index]) == index;
                if (!nameIsUnique)
                {
                    // Rename until unique
                    var name = names[index];
                    var suffix = 0;
                    do
                    {
                        suffix++;
                        name = names[index] + "_" + suffix.ToString("00");
                        // The candidate is tested against every name, including later ones, so it
                        // cannot collide with an existing "Inbox_01" further down.
                        nameIsUnique = names.IndexOf(name) < 0;
                    }
                    while (nameIsUnique == false);

                    Folders[index].UniqueName = name;
                    // Stored back so later duplicates are compared against the new name.
                    names[index] = name;
                }
            }
        }

        private delegate IFolder FolderCreationMethod(object asposeFolder, IFolderContainer container);
    }
}
