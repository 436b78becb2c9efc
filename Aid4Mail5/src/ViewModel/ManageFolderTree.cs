/*
 * Recursive helpers over a FolderTree_VM hierarchy: exporting it as a tab-indented text outline
 * with a summary, counting total, checked and empty folders, finding unchecked folders, hiding
 * empty folders, and checking folders from a path list. Each walk visits a node's Children and
 * recurses, so the node passed in is never counted or changed itself. Counters and flags are
 * passed by ref and are only increased or set to true, so callers must reset them before each
 * call.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
    public class ManageFolderTree
    {
        /// <summary>
        /// Writes the outline of folderTreeView[0] to exportLocation in UTF-8 with a byte order
        /// mark, replacing any existing file. An empty list writes nothing. A summary framed by
        /// dash lines follows the outline.
        /// </summary>
        public void Export(List<FolderTree_VM> folderTreeView, int counterFolderTreeItems, bool hideEmptyFolders, string exportLocation)
        {
            if (folderTreeView.Count > 0)
            {
                int level = 0;
                System.Text.Encoding utf8EncodeWithBom = new System.Text.UTF8Encoding(true);
                TextWriter tw = new StreamWriter(exportLocation, false, utf8EncodeWithBom);
                FolderTree_VM root = folderTreeView[0];
                // The root name is written only when the root holds items itself. Otherwise level
                // starts at -1, so the root's children are written without indentation instead of
                // one tab in.
                if (root.Size > 0)
                {
                    tw.WriteLine(root.Name.Replace(GL.LEFT_TO_RIGHT, "")); // Remove invisible, zero-wide character inserted if the name has a right-to-left language
                }
                else
                {
                    level = -1;
                }
                // _Write raises level before writing a node's children. With a written root, its
                // children get one tab, grandchildren two, and so on.
                _Write(root, ref tw, ref level);
                tw.WriteLine();

                string message1 = "";
                string message2 = "";
                
                // Counts use the culture's group separator, so 1234 becomes "1,234 folders". The
                // plural form is used only for counts above one.
                if (counterFolderTreeItems > 1)
                    message1 = string.Format("{0:#,##0}", counterFolderTreeItems) + " folders" ;
                else
                    message1 = string.Format("{0:#,##0}", counterFolderTreeItems) + " folder";

                int counterEmptyFolderTreeItems = 0;
                _CountEmptyFolderInFolderTree(folderTreeView[0], ref counterEmptyFolderTreeItems);

                // Example: 1,234 folders with 12 empty ones hidden gives "1,234 folders (12
                // hidden)", which is 25 characters.
                if (hideEmptyFolders && counterEmptyFolderTreeItems > 0)
                    message1 += " (" + string.Format("{0:#,##0}", counterEmptyFolderTreeItems) + " hidden)";
                
                int messageLength = message1.Length;
                if (folderTreeView[0].CumulativeSize > 1)
                    message2 = string.Format("{0:#,##0}", folderTreeView[0].CumulativeSize) + " items";
                else
                    message2 = string.Format("{0:#,##0}", folderTreeView[0].CumulativeSize) + " item";
                
                // The dash line matches the longer of the two messages. With "5 items" (7
                // characters) beside the 25-character example above, it is 25 dashes.
                if (message2.Length > messageLength)
                    messageLength = message2.Length;

                string lineMessageLength = "";
                for (int i = 0; i < messageLength; i++)
                {
                    lineMessageLength += "-";
                }
                tw.WriteLine(lineMessageLength);
                tw.WriteLine(message1);
                tw.WriteLine(message2);
                tw.WriteLine(lineMessageLength);
                tw.Close();
            }
        }


        /// <summary>
        /// Writes each child at the current depth, followed by its subtree. A hidden child's own
        /// line is skipped, but its descendants are still visited and written if they are visible.
        /// level returns to its entry value after each call.
        /// </summary>
        private void _Write(FolderTree_VM folderTree_VM, ref TextWriter tw, ref int level)
        {
            level++;
            for (int i = 0; i < folderTree_VM.Children.Count; i++)
            {
                string line = "";
                for (int j = 0; j < level; j++)
                {
                    line += "\t";
                }

                if (folderTree_VM.Children[i].IsVisible)
                {
                    tw.WriteLine(line + folderTree_VM.Children[i].Name.Replace(GL.LEFT_TO_RIGHT, ""));
                }
                _Write(folderTree_VM.Children[i], ref tw, ref level);
            }
            level--;
        }


        /// <summary>
        /// Counts every descendant whose CumulativeSize is zero, whether visible or not. The root
        /// itself is not counted.
        /// </summary>
        private void _CountEmptyFolderInFolderTree(FolderTree_VM folderTree_VM, ref int counterEmptyFolderTreeItems)
        {
            for (int i = 0; i < folderTree_VM.Children.Count; i++)
            {
                if (folderTree_VM.Children[i].CumulativeSize == 0)
                {
                    counterEmptyFolderTreeItems++;
                }

                _CountEmptyFolderInFolderTree(folderTree_VM.Children[i], ref counterEmptyFolderTreeItems);
            }
        }


        /// <summary>
        /// Sets the flag as soon as a descendant has IsChecked exactly false. Checked and
        /// indeterminate (null) children are searched further. Once the flag is true, later
        /// recursive calls return at once, though the current loop still inspects its remaining
        /// children.
        /// </summary>
        public void CheckHasUncheckedFolderInFolderTree(FolderTree_VM folderTree_VM, ref bool hasUncheckedFolderInFolderTree)
        {
            if (!hasUncheckedFolderInFolderTree)
            {
                for (int i = 0; i < folderTree_VM.Children.Count; i++)
                {
                    if (folderTree_VM.Children[i].IsChecked == false)
                    {
                        hasUncheckedFolderInFolderTree = true;
                    }
                    else
                    {
                        CheckHasUncheckedFolderInFolderTree(folderTree_VM.Children[i], ref hasUncheckedFolderInFolderTree);
                    }
                }
            }
        }

        /// <summary>
        /// With hideEmptyFolder set, every descendant with a zero CumulativeSize is hidden and
        /// counted; otherwise all descendants are made visible again. Recursion continues below
        /// hidden folders, so their empty descendants are counted too.
        /// </summary>
        public void SetVisibilityInFolderTree(FolderTree_VM folderTree_VM, bool hideEmptyFolder, ref int counterHiddenEmptyFolderTreeItems)
        {
            for (int i = 0; i < folderTree_VM.Children.Count; i++)
            {
                if (hideEmptyFolder && folderTree_VM.Children[i].CumulativeSize == 0)
                {
                    counterHiddenEmptyFolderTreeItems++;
                    folderTree_VM.Children[i].IsVisible = false;
                }
                else
                {
                    folderTree_VM.Children[i].IsVisible = true;
                }

                SetVisibilityInFolderTree(folderTree_VM.Children[i], hideEmptyFolder, ref counterHiddenEmptyFolderTreeItems);
            }
        }

        /// <summary>
        /// Folders whose Path appears in FilterFolderList get !skip, and all others get skip. With
        /// skip false only the listed folders end up checked; with skip true all but the listed
        /// ones do. Each call passes updateChildren and updateParent as false, so the walk sets
        /// every node itself rather than relying on cascading. Stack.Contains compares paths by
        /// exact, case-sensitive string equality.
        /// </summary>
        public void CheckFolderTreeItems(FolderTree_VM folderTree_VM, Stack FilterFolderList, bool skip)
        {
            for (int i = 0; i < folderTree_VM.Children.Count; i++)
            {
                if (FilterFolderList.Contains(folderTree_VM.Children[i].Path))
                {
                    folderTree_VM.Children[i].SetIsChecked(!skip, false, false, true);
                }
                else
                {
                    folderTree_VM.Children[i].SetIsChecked(skip, false, false, true);
                }

                CheckFolderTreeItems(folderTree_VM.Children[i], FilterFolderList, skip);
            }
        }

        /// <summary>
        /// Adds every descendant to the total, but only those with IsChecked true to the checked
        /// count, so indeterminate folders count as unchecked.
        /// </summary>
        public void CountCheckedFolderTreeItems(FolderTree_VM folderTree_VM, ref int counterFolderTreeItems, ref int counterCheckedFolderTreeItems)
        {
            for (int i = 0; i < folderTree_VM.Children.Count; i++)
            {
                counterFolderTreeItems++;

                if (folderTree_VM.Children[i].IsChecked == true)
                {
                    counterCheckedFolderTreeItems++;
                }

                CountCheckedFolderTreeItems(folderTree_VM.Children[i], ref counterFolderTreeItems, ref counterCheckedFolderTreeItems);
            }
        }

        /// <summary>
        /// Produces the same count as the private _CountEmptyFolderInFolderTree, exposed for
        /// callers.
        /// </summary>
        public void CountEmptyFolderTreeItems(FolderTree_VM folderTree_VM, ref int counterEmptyFolderTreeItems)
        {
            for (int i = 0; i < folderTree_VM.Children.Count; i++)
            {
                if (folderTree_VM.Children[i].CumulativeSize == 0)
                {
                    counterEmptyFolderTreeItems++;
                }

                CountEmptyFolderTreeItems(folderTree_VM.Children[i], ref counterEmptyFolderTreeItems);
            }
        }
    }
}
