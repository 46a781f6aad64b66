using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
 
using System.Xml.Serialization;

using TreeModel;

namespace ProtoTypeGant1 
{
	/// <summary>
	/// Base for models that the grid and chart watch; subclasses call RaiseChanged after their rows
	/// or assignments change.
	/// </summary>
	public abstract class ChangeNotifier
	{
		public delegate void ChangedHandler(object sender, EventArgs e );
		
		private event ChangedHandler _stateChangedEvent;
		public event ChangedHandler Changed 
		{
			add
			{
				_stateChangedEvent += value;
			}
			remove
			{
				_stateChangedEvent -= value;
			}
		}
		public void RaiseChanged()
		{
			// With no subscribers the event field is null, so it is skipped to avoid a null
			// reference on invoke.
			if( _stateChangedEvent != null )
			{
				EventArgs args = new EventArgs();
				_stateChangedEvent( this, args );
			}
		}

		public abstract int RowCount { get; }
		public abstract RenderItemCollection RenderItems { get; }
		public abstract AssignmentBase[] AssignmentViews { get; }
	}


	public class TaskGridPanel : System.Windows.Forms.UserControl
	{
		GanttDataGrid gdvTasks ;
		private ProjectModel treeModel ;

		private System.ComponentModel.Container components = null;

		public TaskGridPanel()
		{
			InitializeComponent();
		}

		public void BindGrid()
		{
			// The grid binds to the model's row list itself, so later changes show up only after
			// the currency manager is refreshed in OnProjectChanged. Binding it afresh puts it at
			// the first row, as the chart is put once a project is loaded.
			gdvTasks.DataSource = null;
			gdvTasks.DataSource = treeModel.VisibleRows;
			CreateGridStyle();
		}

		private void CreateGridStyle()
		{
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			// An ArrayList data source matches a table style whose mapping name is the list's type
			// name, so this must stay "ArrayList" while VisibleRows is an ArrayList.
			tableStyle.MappingName = "ArrayList";

			DataGridTextBoxColumn textCol = new DataGridTextBoxColumn();
			textCol.HeaderText = "ID";
			textCol.MappingName = "ID";
			textCol.Width = 20;
			tableStyle.GridColumnStyles.Add(textCol);

			ImageListColumnStyle buttonCol = new ImageListColumnStyle();
			buttonCol.HeaderText = "Info";
			buttonCol.MappingName = "Icons";
			buttonCol.Width = 50;

			// Each resource stream is closed right after a copy of its bitmap is built, since a
			// bitmap read from a stream needs that stream for its lifetime; the ids 1 to 3 must
			// match the digits CollectRows writes into a row's Icons text.
			Stream stream = GetType().Assembly.GetManifestResourceStream("Evverio.Gant.note.jpg");
			using (Bitmap loaded = new Bitmap(stream))
				buttonCol.RegisterBitmap(1, new Bitmap(loaded));
			stream.Close();

			stream = GetType().Assembly.GetManifestResourceStream("Evverio.Gant.tick.jpg");
			using (Bitmap loaded = new Bitmap(stream))
				buttonCol.RegisterBitmap(2, new Bitmap(loaded));
			stream.Close();

			stream = GetType().Assembly.GetManifestResourceStream("Evverio.Gant.constraint.jpg");
			using (Bitmap loaded = new Bitmap(stream))
				buttonCol.RegisterBitmap(3, new Bitmap(loaded));
			stream.Close();

			tableStyle.GridColumnStyles.Add(buttonCol);
			buttonCol.CellEdited += new CellEditedHandler(gridCellEdited);

			ImageColumnStyle iconTextCol = new ImageColumnStyle();
			iconTextCol.HeaderText = "Task Name";
			iconTextCol.MappingName = "Details";
			iconTextCol.SelectedImageName = "Evverio.Gant.expand.bmp";
			iconTextCol.NormalImageName = "Evverio.Gant.expand.bmp";
			iconTextCol.DisabledImageName = "Evverio.Gant.contract.bmp";
			iconTextCol.HoverImageName = "Evverio.Gant.contract.bmp";
			iconTextCol.Width = 300;
			tableStyle.GridColumnStyles.Add(iconTextCol);
			iconTextCol.ImageClicked += new ImageClickedHandler(gridIconTextButtonPressed);

			// Clearing first keeps repeated BindGrid calls from adding a second style with the
			// same mapping name.
			this.gdvTasks.TableStyles.Clear();
			this.gdvTasks.TableStyles.Add(tableStyle);
			
			this.gdvTasks.PreferredRowHeight = 19; 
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gdvTasks = new GanttDataGrid();

			((System.ComponentModel.ISupportInitialize)(this.gdvTasks)).BeginInit();
			this.SuspendLayout();
			// 
			// gdvTasks
			// 
			this.gdvTasks.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.gdvTasks.DataMember = "";
			this.gdvTasks.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gdvTasks.Location = new System.Drawing.Point(0, 0);
			this.gdvTasks.Name = "dataGrid1";
			this.gdvTasks.PreferredRowHeight = 5;
			this.gdvTasks.ReadOnly = true;
			this.gdvTasks.Size = new System.Drawing.Size(152, 152);
			this.gdvTasks.TabIndex = 0;

			// TaskGridPanel
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.gdvTasks);
			this.Name = "Grid";
			this.Load += new EventHandler(gdvTasks_Load);
			((System.ComponentModel.ISupportInitialize)(this.gdvTasks)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void gdvTasks_Load(object sender, EventArgs e)
		{
		}

		private void gridIconTextButtonPressed(object sender, ImageClickedEventArgs e)
		{
			// The row index refers to the current visible list, so it has to be read before
			// ToggleExpanded rebuilds that list.
			TaskRow row = (TaskRow)((ArrayList)gdvTasks.DataSource)[e.rowIndex];
			// The clicked row is made current first: on the refresh the grid brings its current row
			// into view, which would otherwise move it away from the chart's rows.
			gdvTasks.CurrentCell = new DataGridCell(e.rowIndex, e.columnIndex);
			treeModel.ToggleExpanded(row.ID);
		}

		public void SetProject(ref ProjectModel treeModel)
		{
			// Unhooking the old model stops a replaced project from still refreshing this grid.
			if (this.treeModel != null)
			{
				this.treeModel.Changed -= new ChangeNotifier.ChangedHandler(OnProjectChanged);

			}

			this.treeModel = treeModel;

			this.treeModel.Changed += new ChangeNotifier.ChangedHandler(OnProjectChanged);

		}

		public  void OnProjectChanged(object sender, EventArgs e) 
		{
			if (gdvTasks.DataSource != null)
			{
				CurrencyManager cm;
				// Refreshing the currency manager makes the grid re-read the list it holds in
				// place after rows were rebuilt.
				cm = (CurrencyManager)this.gdvTasks.BindingContext[gdvTasks.DataSource,
					gdvTasks.DataMember];
				// Once the list was empty, Mono's DataGrid moves to row 0 of the refilled list
				// before it rebuilds its rows, and throws; binding it afresh rebuilds them first.
				if (cm.Position == -1)
				{
					gdvTasks.DataSource = null;
					gdvTasks.DataSource = treeModel.VisibleRows;
				}
				cm.Refresh();
			}
		}

		public void OnGridScroll(object sender, ScrollEventArgs e)
		{
			gdvTasks.HandleVertScroll(sender, e);
		}

		private void gridCellEdited(object sender, CellEditedEventArgs e)
		{
			// Only the notes icon, id 1, opens a window; clicks on the tick or constraint icons
			// are ignored.
			if (e.ImageIndex != 1)
				return;

			TaskRow row = (TaskRow)((ArrayList)gdvTasks.DataSource)[e.rowIndex];
			NotesForm formDetails = new NotesForm();
			formDetails.Text = string.Format("{0} - Notes", row.TaskName);
			formDetails.NotesRtf = row.Task.Notes;
			formDetails.ShowDialog(this.ParentForm);
			formDetails.Dispose();
		}
	}


	//################
	// TaskRow
	//	Carries information about the grid rows above and beyond what is represented
	//	in the model.
	//
	// ###############
	public class TaskRow : RowBase
	{
		private MPPDataLayer.TaskRecord mppTask;
		private string _Details;
		private TaskKind _State;
		private string _Icons = "";

		private string _ResourceDetails = "";

		/// <summary>
		/// A record whose null flag is set is shown as a milestone ahead of the child check, so such
		/// a record with children still counts as a milestone.
		/// </summary>
		public TaskRow(MPPDataLayer.TaskRecord task, string icons, string resources, bool hasChildren, bool expanded)
		{
			this.mppTask = task;
			_Icons = icons;
			_ResourceDetails = resources;

			if (task.IsNull)
				_State = TaskKind.Milestone;
			else if (hasChildren)
				_State = TaskKind.Summary;
			else
				_State = TaskKind.Task;

			// Details packs outline level, expanded flag, summary flag and name into one
			// comma-separated string for the name column; a name containing commas comes after the
			// other three fields.
			_Details = string.Format("{0},{1},{2},{3}", task.OutlineLevel, expanded.ToString(), _State == TaskKind.Summary, task.Name);
		}

		
		public MPPDataLayer.TaskRecord Task
		{
			get
			{
				return mppTask;
			}
		}
		
		public int ID
		{
			get {return mppTask.UniqueID;}		
		}

		public string Icons
		{
			get {return _Icons;}
		}
		
		public string Details
		{
			get 
			{
				return _Details;
			}
		}
		
		public override int TaskId
		{
			get {return mppTask.Id;}
		}

		public override string TaskName
		{
			get {return mppTask.Name;}
		}

		public override DateTime StartDate
		{
			get {return mppTask.BaselineStart;}
		}

		public override DateTime FinishDate
		{
			get {return mppTask.Start;}
		}

		public override TaskKind State
		{
			get {return _State;}
		}

		public override int PercentComplete
		{
			get {return mppTask.Stop;}
		}

		public override string ResourceName
		{
			get {return _ResourceDetails;}
		}
	}


	

}
