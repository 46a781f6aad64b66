namespace ProtoTypeGant1
{
	public partial class GanttPanel
	{
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.taskGridPanel = new TaskGridPanel();
			this.splitter = new System.Windows.Forms.Splitter();
			this.ganttChart = new GanttChart();
			this.SuspendLayout();
			//
			// taskGridPanel
			//
			this.taskGridPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.taskGridPanel.Location = new System.Drawing.Point(0, 0);
			this.taskGridPanel.Name = "taskGridPanel";
			this.taskGridPanel.Size = new System.Drawing.Size(450, 300);
			this.taskGridPanel.TabIndex = 0;
			this.taskGridPanel.Load += new System.EventHandler(this.taskGridPanel_Load);
			//
			// splitter
			//
			this.splitter.Location = new System.Drawing.Point(450, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(4, 300);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
			//
			// ganttChart
			//
			this.ganttChart.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ganttChart.Location = new System.Drawing.Point(454, 0);
			this.ganttChart.Name = "ganttChart";
			this.ganttChart.Size = new System.Drawing.Size(346, 300);
			this.ganttChart.TabIndex = 2;
			this.ganttChart.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ganttChart_Scroll);
			//
			// GanttPanel
			//
			this.Controls.Add(this.ganttChart);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.taskGridPanel);
			this.Name = "GanttPanel";
			this.Size = new System.Drawing.Size(800, 300);
			this.Load += new System.EventHandler(this.GanttPanel_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
