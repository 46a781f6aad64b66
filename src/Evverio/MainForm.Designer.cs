namespace Evverio
{
	public partial class MainForm
	{
		private Microsoft.Samples.AppUpdater.ApplicationUpdater applicationUpdater;
	}
}
