using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ProtoTypeGant1;
using Xunit;

namespace Evverio.Tests
{
	/// <summary>
	/// The jobs of the task grid and the Gantt chart, through a GanttPanel joined to a
	/// ProjectModel as MainForm joins them, shown in a form.
	/// </summary>
	public class GanttPanelTests : IDisposable
	{
		private readonly Form form = new Form();
		private readonly ProjectModel model = new ProjectModel();
		private readonly GanttPanel panel = new GanttPanel();
		private readonly GanttChart chart;
		private readonly GanttDataGrid grid;

		public GanttPanelTests()
		{
			form.ClientSize = new Size(1200, 400);
			panel.Dock = DockStyle.Fill;
			form.Controls.Add(panel);
			ProjectModel project = model;
			panel.SetProject(ref project);
			form.Show();
			string path = ProjectFileWriter.Sample();
			panel.LoadProject(path);
			File.Delete(path);
			Application.DoEvents();
			chart = Find<GanttChart>(panel);
			grid = Find<GanttDataGrid>(panel);
		}

		public void Dispose()
		{
			form.Dispose();
		}

		private static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Calls a control's protected On... method, as a user's input would.</summary>
		private static void Raise(Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		private static void Invoke(Control control, string method, object argument)
		{
			typeof(DataGrid).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { argument });
		}

		private static MouseEventArgs Click(int x, int y)
		{
			return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
		}

		private Rectangle Bar(string taskName)
		{
			foreach (RenderItem item in chart.Rows)
				if (item.Row.TaskName == taskName)
					return item.Bounds;
			return Rectangle.Empty;
		}

		private int GridRows
		{
			get { return ((CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember]).Count; }
		}

		[Fact]
		public void OpeningAFileFillsTheGridAndLaysOutABarPerRow()
		{
			Assert.Equal(4, GridRows);
			Assert.Equal(4, chart.Rows.Count);
			// Foundations runs from Monday 2 March 08:00 to Friday 08:00; the chart starts a week
			// before the first task's Monday, at 20 pixels a day below 20 + 18 header pixels.
			Assert.Equal(new Rectangle(146, 58, 80, 10), Bar("Foundations"));
			// The grid's row and the chart's row line up on screen.
			int gridRow = grid.PointToScreen(grid.GetCellBounds(1, 0).Location).Y;
			int chartRow = chart.PointToScreen(new Point(0, Bar("Foundations").Top - 3)).Y;
			Assert.InRange(chartRow - gridRow, -1, 1);
		}

		[Fact]
		public void ClickingTheExpandImageHidesAndShowsTheChildren()
		{
			Rectangle cell = grid.GetCellBounds(0, 2);
			Point expander = new Point(cell.X + 2 + 12 + 8, cell.Y + cell.Height / 2);

			Raise(grid, "OnMouseDown", Click(expander.X, expander.Y));
			Application.DoEvents();
			Assert.Equal(2, GridRows);
			Assert.Equal(2, chart.Rows.Count);
			Assert.Equal(Rectangle.Empty, Bar("Foundations"));

			Raise(grid, "OnMouseDown", Click(expander.X, expander.Y));
			Application.DoEvents();
			Assert.Equal(4, GridRows);
		}

		[Fact]
		public void CollapsingASummaryLaysTheBarsOutAgainstTheNewStart()
		{
			// The summary starts a week after its child, so hiding the child moves the chart's
			// start on by a week.
			DateTime monday = new DateTime(2026, 3, 2, 8, 0, 0);
			ProjectFileWriter writer = new ProjectFileWriter();
			writer.AddTask(1, 1, 1, monday.AddDays(7), monday.AddDays(11), 0, "Summary", null, false);
			writer.AddTask(2, 2, 2, monday, monday.AddDays(4), 0, "Child", null, false);
			writer.AddTask(3, 3, 1, monday.AddDays(14), monday.AddDays(18), 0, "Later", null, false);
			string path = writer.Save();
			panel.LoadProject(path);
			File.Delete(path);
			Assert.Equal(146 + 7 * 20, Bar("Summary").X);

			Rectangle cell = grid.GetCellBounds(0, 2);
			Raise(grid, "OnMouseDown", Click(cell.X + 2 + 12 + 8, cell.Y + cell.Height / 2));

			Assert.Equal(146, Bar("Summary").X);
			Assert.Equal(146 + 7 * 20, Bar("Later").X);
		}

		[Fact]
		public void ClickingTheNoteIconShowsTheTasksNotes()
		{
			string shownTitle = null;
			string shownText = null;
			Timer closer = new Timer();
			closer.Interval = 100;
			closer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open is NotesForm)
					{
						closer.Stop();
						shownTitle = open.Text;
						shownText = Find<RichTextBox>(open).Text;
						open.Close();
						return;
					}
				}
			};
			closer.Start();
			Rectangle cell = grid.GetCellBounds(1, 1);

			// Foundations' icons are "3,1": the note icon is the second.
			Raise(grid, "OnMouseDown", Click(cell.X + 2 + 18 + 8, cell.Y + cell.Height / 2));

			Assert.Equal("Foundations - Notes", shownTitle);
			Assert.Equal("Pour on a dry day.", shownText.Trim());
		}

		[Fact]
		public void HoveringOverABarDrawsItsTooltip()
		{
			Rectangle bar = Bar("Foundations");
			Point mouse = new Point(bar.X + 10, bar.Y + 5);
			Bitmap before = new Bitmap(chart.Width, chart.Height);
			chart.DrawToBitmap(before, new Rectangle(0, 0, chart.Width, chart.Height));

			Raise(chart, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, mouse.X, mouse.Y, 0));
			Bitmap after = new Bitmap(chart.Width, chart.Height);
			chart.DrawToBitmap(after, new Rectangle(0, 0, chart.Width, chart.Height));

			Assert.NotEqual(Color.Cornsilk.ToArgb(), before.GetPixel(mouse.X + 19, mouse.Y + 19).ToArgb());
			Assert.Equal(Color.Cornsilk.ToArgb(), after.GetPixel(mouse.X + 19, mouse.Y + 19).ToArgb());
		}

		[Fact]
		public void DayViewZoomsToSixHourCellsAndWeekViewZoomsBack()
		{
			panel.ZoomIn();
			// Each 6-hour cell is 20 pixels wide, so a day is 80 and 08:00 is 26 pixels in.
			Assert.Equal(new Rectangle(7 * 80 + 26, 58, 4 * 80, 10), Bar("Foundations"));

			panel.ZoomOut();
			Assert.Equal(new Rectangle(146, 58, 80, 10), Bar("Foundations"));
		}

		[Fact]
		public void ScrollingTheChartDownScrollsTheGridAndScrollingAcrossMovesTheTimeline()
		{
			Rectangle firstRow = grid.GetCellBounds(0, 0);
			VScrollBar vertical = Find<VScrollBar>(chart);
			vertical.Value = 1;
			Raise(vertical, "OnScroll", new ScrollEventArgs(ScrollEventType.SmallIncrement, 0, 1));
			Application.DoEvents();
			Assert.Equal(58 - 17, Bar("Foundations").Y);
			Assert.Equal(1, grid.HitTest(firstRow.X + 2, firstRow.Y + 2).Row);

			HScrollBar horizontal = Find<HScrollBar>(chart);
			horizontal.Value = 100;
			Raise(horizontal, "OnScroll", new ScrollEventArgs(ScrollEventType.SmallIncrement, 0, 100));
			Assert.Equal(146 - 100, Bar("Foundations").X);
		}

		/// <summary>Presses the left button at one point, moves to another and lets go there.</summary>
		private static void Drag(Control control, int x, int y, int toY)
		{
			Raise(control, "OnMouseDown", Click(x, y));
			Raise(control, "OnMouseMove", Click(x, toY));
			Raise(control, "OnMouseUp", Click(x, toY));
		}

		[Fact]
		public void TheChartScrollsNoFurtherThanTheLastRowAndTheGridStaysInLine()
		{
			ProjectFileWriter writer = new ProjectFileWriter();
			for (int i = 1; i <= 30; i++)
				writer.AddTask(i, i, i == 22 ? 2 : 1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 4), 0, "Task " + i, null, false);
			string path = writer.Save();
			panel.LoadProject(path);
			Application.DoEvents();
			VScrollBar vertical = Find<VScrollBar>(chart);
			int bottom = Find<HScrollBar>(chart).Top;
			Rectangle firstRow = grid.GetCellBounds(0, 0);
			// The grid's top row, whose bar must stand in the chart's top row.
			Func<int> top = () => grid.HitTest(firstRow.X + 2, firstRow.Y + 2).Row;
			Action inLine = () => Assert.Equal(20 + 18 + 3, Bar("Task " + (top() + 1)).Y);

			// Drag the thumb from the top to the end, page back up, then page down from the top.
			foreach (int[] press in new[] { new[] { 22, vertical.Height }, new[] { 20, 20 }, new[] { vertical.Height - 20, vertical.Height - 20 } })
			{
				Drag(vertical, vertical.Width / 2, press[0], press[1]);
				inLine();
				if (press[0] == 20)
					Assert.Equal(0, top());
				else
					Assert.InRange(Bar("Task 30").Bottom + 4, bottom - 17, bottom);
			}

			// Collapsing Task 21 down there, with the file opened a second time.
			Rectangle cell = grid.GetCellBounds(20, 2);
			Raise(grid, "OnMouseDown", Click(cell.X + 2 + 12 + 8, cell.Y + cell.Height / 2));
			Assert.Equal(29, GridRows);
			inLine();

			// Opening a file again puts the grid and the chart back at the first row.
			panel.LoadProject(path);
			File.Delete(path);
			Assert.Equal(0, top());
			inLine();
		}

		[Fact]
		public void AClickOnTheTrackScrollsTheChartAndTheGridByOnePage()
		{
			ProjectFileWriter writer = new ProjectFileWriter();
			for (int i = 1; i <= 60; i++)
				writer.AddTask(i, i, 1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 4), 0, "Task " + i, null, false);
			string path = writer.Save();
			panel.LoadProject(path);
			File.Delete(path);
			VScrollBar vertical = Find<VScrollBar>(chart);
			int bottom = Find<HScrollBar>(chart).Top;
			int shown = 0;
			while (shown < 60 && Bar("Task " + (shown + 1)).Bottom + 4 <= bottom)
				shown++;

			Drag(vertical, vertical.Width / 2, vertical.Height - 20, vertical.Height - 20);

			// The row below the last one shown now stands at the top, in the grid too.
			Assert.Equal(20 + 18 + 3, Bar("Task " + (shown + 1)).Y);
			Rectangle firstRow = grid.GetCellBounds(0, 0);
			Assert.Equal(shown, grid.HitTest(firstRow.X + 2, firstRow.Y + 2).Row);
		}

		[Fact]
		public void ClosingTheProjectEmptiesGridAndChartAndItOpensAgain()
		{
			model.Reset();
			Application.DoEvents();

			Assert.Equal(0, GridRows);
			Assert.Equal(0, chart.Rows.Count);
			// A key pressed in the emptied grid, or in its edit box, as Ctrl+O begins.
			Invoke(grid, "ProcessDialogKey", Keys.Home);
			Invoke(grid, "ProcessKeyPreview", Message.Create(grid.Handle, 0x100, (IntPtr)Keys.ControlKey, IntPtr.Zero));

			string path = ProjectFileWriter.Sample();
			panel.LoadProject(path);
			File.Delete(path);
			Application.DoEvents();
			Assert.Equal(4, GridRows);
			Assert.Equal(4, chart.Rows.Count);
			Rectangle lastRow = grid.GetCellBounds(3, 0);
			Assert.Equal(3, grid.HitTest(lastRow.X + 2, lastRow.Y + 2).Row);
		}

		[Fact]
		public void ABadFileIsRefusedAndTheGridStillTakesClicks()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "not a project");
			Assert.ThrowsAny<Exception>(() => panel.LoadProject(path));
			File.Delete(path);

			// The grid still holds the rows of the last file: a click on one, then focus leaving.
			Rectangle cell = grid.GetCellBounds(0, 2);
			Raise(grid, "OnMouseDown", Click(cell.X + 2 + 12 + 8, cell.Y + cell.Height / 2));
			Raise(grid, "OnLeave", EventArgs.Empty);
		}

		[Fact]
		public void BarsTakeTheirHeightFromTheirKind()
		{
			// Rows of 17 pixels: a milestone is 80% high and as wide, a task 60%, a summary 30%.
			Assert.Equal(5, Bar("Build").Height);
			Assert.Equal(10, Bar("Foundations").Height);
			Assert.Equal(new Size(13, 13), Bar("Walls up").Size);
		}

		[Fact]
		public void ABarLeftOfTheViewIsKeptWhenItsLinkComesIntoTheView()
		{
			// The view then starts on Monday 9 March: Foundations ends before it, but links to
			// Walls up inside it; Build's other child ends before it with no such link.
			HScrollBar horizontal = Find<HScrollBar>(chart);
			horizontal.Value = 14 * 20;
			chart.Refresh();

			Assert.Equal(new Rectangle(146 - 280, 58, 80, 10), Bar("Foundations"));
		}
	}
}
