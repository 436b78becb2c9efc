using System.IO;
using System.Windows.Forms;

namespace Aid4Mail5.Tools
{
	public static class HelpProvider
	{
		/// <summary>
		/// Opens the help file beside the executable at a topic of its map.
		/// </summary>
		public static void ShowHelpTopicId(string topicId)
		{
			Help.ShowHelp(null, Path.Combine(App.AppExeFolderPath, App.Aid4Mail + ".chm"), HelpNavigator.TopicId, topicId);
		}
	}
}
