using System.Windows.Forms;
using Aid4Mail5.Tools;

namespace Aid4Mail5.View
{
	/// <summary>
	/// Folder selection dialog opened on InputPath; ResultPath holds the chosen folder.
	/// </summary>
	public class FolderPicker
	{
		public string InputPath { get; set; }
		public string ResultPath { get; private set; }

		public bool? ShowDialog(IWin32Window owner, bool scrollIntoView)
		{
			using FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = InputPath ?? "" };
			if (dialog.ShowDialog(owner, scrollIntoView) != DialogResult.OK)
				return false;
			ResultPath = dialog.SelectedPath;
			return true;
		}
	}
}
