using System;
using System.Windows.Media;

namespace Aid4Mail5.Tools
{
	/// <summary>
	/// Text brushes shared by the view models; the last one created is the Instance.
	/// </summary>
	public class Palette
	{
		static Palette _instance;

		public static Palette Instance => _instance ??= new Palette();

		public event EventHandler ContrastModified;

		public SolidColorBrush FgError { get; } = new SolidColorBrush(Colors.Red);
		public SolidColorBrush FgText { get; } = new SolidColorBrush(Colors.Black);

		public Palette()
		{
			_instance = this;
		}
	}
}
