using System.Windows;
using System.Windows.Media;

namespace Aid4Mail5.Tools
{
	public static class VisualTreeUtilities
	{
		/// <summary>
		/// First descendant of type T, depth first; null when there is none.
		/// </summary>
		public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			if (parent == null)
				return null;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				T found = child as T ?? GetVisualChild<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
