using System.ComponentModel;

namespace Aid4Mail5.Tools
{
	/// <summary>
	/// BackgroundWorker with the flags the folder-list builders poll: StopProcess asks a running
	/// build to end, CanProcess false keeps a new build from starting.
	/// </summary>
	public class ExBackgroundWorker : BackgroundWorker
	{
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool StopProcess { get; set; }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanProcess { get; set; } = true;
	}
}
