using System.IO;
using System.Windows.Forms;

namespace Aid4Mail5.Tools
{
	public static class HelpProvider
	{
		/// <summary>
		/// The help file beside the executable.
		/// </summary>
		public static string HelpFilePath { get { return Path.Combine(App.AppExeFolderPath, App.Aid4Mail + ".chm"); } }

		/// <summary>
		/// Opens the help file at a topic of its map.
		/// </summary>
		public static void ShowHelpTopicId(string topicId)
		{
			Help.ShowHelp(null, HelpFilePath, HelpNavigator.TopicId, topicId);
		}
	}
}
