/*
 * Holds the task grid and the Gantt chart and ties both to one project model. SetProject must come
 * before LoadProject, since loading goes through the stored model. The grid listens to the model's
 * change event, and the chart takes the model as its data source. Chart scroll events are
 * forwarded to the grid so the grid scrolls with the chart.
 */
using System;
using System.Windows.Forms;

namespace ProtoTypeGant1
{
	public partial class GanttPanel : System.Windows.Forms.UserControl
	{
		private TaskGridPanel taskGridPanel;
		private ProjectModel projectModel;
		private System.Windows.Forms.Splitter splitter;
		private GanttChart ganttChart;
		private System.ComponentModel.Container components = null;

		public GanttPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void GanttPanel_Load(object sender, EventArgs e)
		{
		}

		public void SetProject(ref ProjectModel model)
		{
			projectModel = model;
			taskGridPanel.SetProject(ref model);
			// The model goes through a ChangeNotifier local because a ref argument must match the
			// parameter's declared type exactly.
			ChangeNotifier notifier = model;
			ganttChart.SetDataSource(ref notifier);
		}

		public void LoadProject(string fileName)
		{
			projectModel.LoadProject(fileName);
			taskGridPanel.BindGrid();
			ganttChart.ScrollToFirstRow();
			ganttChart.Refresh();
		}

		public void ZoomIn()
		{
			ganttChart.ZoomIn();
			ganttChart.Refresh();
		}

		public void ZoomOut()
		{
			ganttChart.ZoomOut();
			ganttChart.Refresh();
		}

		private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
		}

		private void ganttChart_Scroll(object sender, ScrollEventArgs e)
		{
			taskGridPanel.OnGridScroll(sender, e);
		}

		private void taskGridPanel_Load(object sender, EventArgs e)
		{
		}
	}
}
