namespace ProtoTypeGant1
{
	using System.Drawing;
	using System.Windows.Forms;

	public partial class GanttChart
	{
		public GanttChart()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rows = new RenderItemCollection();
			this.cachedRows = new RenderItemCollection();
			this.vScroll = new System.Windows.Forms.VScrollBar();
			this.hScroll = new System.Windows.Forms.HScrollBar();
			this.SuspendLayout();
			//
			// vScroll
			//
			this.vScroll.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScroll.Name = "vScroll";
			this.vScroll.TabIndex = 0;
			this.vScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HandleVerticalScroll);
			//
			// hScroll
			//
			this.hScroll.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.hScroll.Name = "hScroll";
			this.hScroll.TabIndex = 1;
			this.hScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HandleHorizontalScroll);
			//
			// GanttChart
			//
			this.dayWidth = 20;
			this.rowHeight = 17;
			this.captionHeight = 20;
			this.dayBarHeight = 18;
			this.backgroundColor = Color.White;
			this.ganttBackColor = Color.White;
			this.alternateBackColor = Color.FromArgb(245, 245, 250);
			this.captionBackColor = Color.LightSteelBlue;
			this.captionBackColor2 = Color.White;
			this.captionTextColor = Color.Black;
			this.gridColor = Color.Gray;
			this.daySeparatorColor = Color.LightGray;
			this.weekSeparatorColor = Color.DarkGray;
			this.verticalGridColor = Color.Gainsboro;
			this.rowLineColor = Color.Gainsboro;
			this.weekendColor = Color.FromArgb(235, 235, 235);
			this.taskBackColor = Color.SteelBlue;
			this.taskBackColor2 = Color.LightSteelBlue;
			this.taskBorderColor = Color.Navy;
			this.taskTextColor = Color.Black;
			this.taskLabelColor = Color.Black;
			this.fillWeekEnds = true;
			this.fillColumns = true;
			this.fillRows = false;
			this.Controls.Add(this.hScroll);
			this.Controls.Add(this.vScroll);
			this.Name = "GanttChart";
			this.Size = new System.Drawing.Size(400, 300);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.HandleMouseMove);
			this.Resize += new System.EventHandler(this.HandleLayoutChange);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
