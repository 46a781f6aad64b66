/*
 * Lays out render items from a ChangeNotifier as pixel rectangles on a calendar and paints them,
 * either in a week view or in a zoomed day view where each day spans four cells. UpdateLayout is
 * the hub. It derives the calendar range from the item dates and sizes both scroll bars. Through
 * CalculateDateRange and LayoutTaskBars it fills rows with just the items that touch the visible
 * dates, each with Bounds already shifted by the horizontal scroll value and verticalOffset.
 * OnPaint then reads rows and the shared fields visibleStart, visibleEnd and horizontalOffset to
 * draw the background, grid, header, bars, links and hover box, and it does not lay out again.
 * Scrolling, zooming, data changes and several property setters rerun UpdateLayout, so bounds only
 * follow a change once that has happened.
 */
namespace ProtoTypeGant1
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Text;

	/// <summary>
	/// Timeline control that shows tasks, summary tasks and milestones as bars
	/// over a calendar, either by week or by day, together with the links
	/// between them. Hovering over a bar shows its details.
	/// </summary>
	public partial class GanttChart : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Hides the base Scroll event; HandleVerticalScroll raises it with the vertical bar's
		/// arguments before moving the rows, so a listener can keep another view on the same first
		/// row.
		/// </summary>
		public new event System.Windows.Forms.ScrollEventHandler Scroll;
		/// <summary>
		/// Selects Week or Day in every layout and paint switch; a value that is neither leaves
		/// bars with empty bounds and paints only the hover box.
		/// </summary>
		private ViewMode mode;
		/// <summary>
		/// Written by OnPaint before the grid and header are drawn, as 7 in week mode and 4 in day
		/// mode, and read by PaintDayHeader and PaintDayGrid as the cells per day group.
		/// </summary>
		private int cellsPerGroup;
		private int captionHeight;
		private int dayBarHeight;
		private int rowHeight;
		private System.Drawing.Color taskTextColor;
		private System.Drawing.Color captionBackColor;
		private System.Drawing.Color captionBackColor2;
		private System.Drawing.Color captionTextColor;
		private System.Drawing.Color gridColor;
		private System.Drawing.Color daySeparatorColor;
		private System.Drawing.Color weekSeparatorColor;
		private System.Drawing.Color backgroundColor;
		private System.Drawing.Color ganttBackColor;
		private System.Drawing.Color alternateBackColor;
		private System.Drawing.Color taskBackColor;
		private System.Drawing.Color taskBackColor2;
		private System.Drawing.Color taskLabelColor;
		private System.Drawing.Color taskBorderColor;
		private System.Drawing.Color weekendColor;
		private System.Drawing.Color verticalGridColor;
		private System.Drawing.Color rowLineColor;
		private System.DateTime start;
		private System.DateTime finish;
		/// <summary>
		/// Pixels for one day in week mode, or for one six-hour cell in day mode, so a day in day
		/// mode is four times as wide; the scroll math divides by it, so it must be above zero.
		/// </summary>
		private int dayWidth;
		/// <summary>
		/// Pixels the rows are scrolled up by, equal to the vertical scroll value times rowHeight.
		/// </summary>
		private int verticalOffset;
		/// <summary>
		/// X position of the first painted header group, visibleStart, relative to the view; it is
		/// zero or negative because visibleStart is snapped back to a Monday.
		/// </summary>
		private int horizontalOffset;
		/// <summary>
		/// Last cursor position, kept for the hover box that PaintToolTip draws on the next paint.
		/// </summary>
		private int mouseX;
		private int mouseY;
		private bool fillWeekEnds;
		private bool fillColumns;
		private bool fillRows;
		private ChangeNotifier dataSource;
		/// <summary>
		/// Items laid out for the current view; only these get painted, hit-tested for the hover
		/// box or joined by links.
		/// </summary>
		private RenderItemCollection rows;
		private RenderItemCollection cachedRows;
		/// <summary>
		/// First and last dates that header and grid loops cover; visibleStart is a Monday no later
		/// than the date at the scroll position.
		/// </summary>
		private System.DateTime visibleStart;
		private System.DateTime visibleEnd;
		/// <summary>
		/// Earliest item start and latest item finish, seeded with the current time, so the
		/// calendar range always includes today.
		/// </summary>
		private System.DateTime minDate;
		private System.DateTime maxDate;
		/// <summary>
		/// Row index for the next item in LayoutTaskBars, counting every render item, so an item's
		/// row is its position in the data source.
		/// </summary>
		private int currentRow;
		/// <summary>
		/// Counts the caption groups painted by the last header pass.
		/// </summary>
		private int captionCounter;

		// Required designer variable.
		private System.ComponentModel.Container components;
		private System.Windows.Forms.VScrollBar vScroll;
		private System.Windows.Forms.HScrollBar hScroll;
		/// <summary>
		/// Cached copy of the embedded watermark, loaded on the first paint.
		/// </summary>
		private System.Drawing.Bitmap waterMark;
		private static readonly System.Drawing.Font font = new System.Drawing.Font("Tahoma", 8f, FontStyle.Regular);
		private static readonly System.Drawing.Font boldFont = new System.Drawing.Font("Tahoma", 8f, FontStyle.Bold);

		/// <summary>
		/// Recomputes the date range, scroll bar limits and visible window, and rebuilds every
		/// bar's bounds against the current scroll values.
		/// </summary>
		private void UpdateLayout()
		{
			// Runs first because the scroll maximum and the visible dates both depend on start and
			// finish.
			CalculateDateRange();
			hScroll.Width = base.Width;
			hScroll.LargeChange = base.Width;
			hScroll.Minimum = 0;
			// The horizontal scroll range is in pixels, one dayWidth per day or four in day mode;
			// for example 70 days at dayWidth 20 gives a maximum of 1400 in week mode and 5600 in
			// day mode.
			TimeSpan span = finish.Subtract(start);
			switch (mode)
			{
				case ViewMode.Week:
					hScroll.Maximum = span.Days * dayWidth;
					break;
				case ViewMode.Day:
					hScroll.Maximum = span.Days * dayWidth * 4;
					break;
			}
			vScroll.Minimum = 0;
			if (dataSource != null)
			{
				// Vertical scrolling counts rows, so LargeChange is the count of rows the chart
				// shows rather than pixels; HandleVerticalScroll multiplies the scroll value by
				// rowHeight.
				vScroll.LargeChange = Math.Max(1, (base.Height - captionHeight - dayBarHeight - hScroll.Height) / rowHeight);
				// The largest value that a click or drag reaches, Maximum - LargeChange + 1, is the
				// row that stands first when the last row is at the bottom.
				vScroll.Maximum = Math.Max(0, dataSource.RowCount - 1);
			}
			// Taken again after CalculateDateRange so the painted header and grid use the final
			// start.
			visibleStart = GetVisibleStartDate();
			visibleEnd = GetVisibleEndDate(visibleStart);
			// Example: dayWidth 20, scroll value 300 gives visibleStart 14 days after start, so
			// horizontalOffset is 14 * 20 - 300 = -20 and the first header group begins 20 pixels
			// left of the edge.
			span = visibleStart.Subtract(start);
			switch (mode)
			{
				case ViewMode.Week:
					horizontalOffset = span.Days * dayWidth - hScroll.Value;
					break;
				case ViewMode.Day:
					horizontalOffset = span.Days * dayWidth * 4 - hScroll.Value;
					break;
			}
		}

		/// <summary>
		/// Derives start and finish from the item dates and lays out the bars, laying them out a
		/// second time when the derived start moves.
		/// </summary>
		public void CalculateDateRange()
		{
			// The row list and row counter must be reset, since LayoutTaskBars only appends.
			rows.Items.Clear();
			currentRow = 0;
			// visibleStart and visibleEnd are computed from the old start here, before start is
			// recomputed below; when start changes, the bars are laid out once more against the
			// new one.
			System.DateTime laidOutStart = start;
			visibleStart = GetVisibleStartDate();
			visibleEnd = GetVisibleEndDate(visibleStart);
			// The range is seeded with the current time, and LayoutTaskBars widens it to cover
			// each item.
			minDate = System.DateTime.Now;
			maxDate = System.DateTime.Now;
			if (dataSource != null && dataSource.RenderItems.Count > 0)
			{
				LayoutTaskBars();
			}
			// Both ends snap to Mondays, min backward and max forward, so the range spans whole
			// weeks.
			while (minDate.DayOfWeek != System.DayOfWeek.Monday)
			{
				minDate = minDate.AddDays(-1);
			}
			while (maxDate.DayOfWeek != System.DayOfWeek.Monday)
			{
				maxDate = maxDate.AddDays(1);
			}
			// One spare week is added on each side of the snapped range.
			start = minDate.AddDays(-7);
			finish = maxDate.AddDays(7);
			// Bar x positions count days from start, so bounds computed against the old start
			// would be shifted when start moves.
			if (start != laidOutStart && dataSource != null && dataSource.RenderItems.Count > 0)
			{
				rows.Items.Clear();
				currentRow = 0;
				visibleStart = GetVisibleStartDate();
				visibleEnd = GetVisibleEndDate(visibleStart);
				LayoutTaskBars();
			}
		}

		/// <summary>
		/// Widens minDate and maxDate over all items and gives each item that touches the visible
		/// window its pixel bounds, appending it to rows.
		/// </summary>
		public void LayoutTaskBars()
		{
			// Items without a Row still advance currentRow, so gaps keep each row at its data
			// position.
			foreach (RenderItem item in dataSource.RenderItems)
			{
				if (item.Row != null)
				{
					if (minDate > item.Row.StartDate)
					{
						minDate = item.Row.StartDate;
					}
					if (maxDate < item.Row.FinishDate)
					{
						maxDate = item.Row.FinishDate;
					}

					// Looks for a link from this item to a successor that starts at or after the
					// left edge while this item ends at or before it; such an item is kept even
					// though it is off screen, because PaintLinks only draws links whose two ends
					// are both in rows.
					bool linkCrossesView = false;
					foreach (AssignmentBase assignment in dataSource.AssignmentViews)
					{
						if (assignment.PredecessorId != item.Row.TaskId)
						{
							continue;
						}
						RenderItem successor = dataSource.RenderItems.FindByKey(assignment.SuccessorId);
						// A successor id that RenderItems cannot find is skipped.
						if (successor == null)
						{
							continue;
						}
						if (item.Row.FinishDate <= visibleStart && successor.Row.StartDate >= visibleStart)
						{
							linkCrossesView = true;
							break;
						}
					}

					// The item is laid out when a link crosses the left edge, when it starts or
					// finishes inside the window, or when it spans the whole window.
					if (linkCrossesView
						|| (item.Row.StartDate >= visibleStart && item.Row.StartDate <= visibleEnd)
						|| (item.Row.FinishDate >= visibleStart && item.Row.FinishDate <= visibleEnd)
						|| (item.Row.StartDate <= visibleStart && item.Row.FinishDate >= visibleEnd))
					{
						// Whole days from start to the item's start; the time of day is added
						// separately below.
						int startDay = item.Row.StartDate.Subtract(start).Days;
						int height;
						// Bar height is a share of rowHeight; with rowHeight 20, a milestone is
						// 16, a summary 6 and a task 12 pixels high.
						if (item.Row.State == TaskKind.Milestone)
						{
							height = rowHeight * 80 / 100;
						}
						else if (item.Row.State == TaskKind.Summary)
						{
							height = rowHeight * 30 / 100;
						}
						else
						{
							height = rowHeight * 60 / 100;
						}
						// Centres the bar in its row below the caption and day bar; with rowHeight
						// 20 and a 12-pixel task the bar sits 4 pixels down from the row top.
						int top = captionHeight + dayBarHeight + currentRow * rowHeight - verticalOffset + (rowHeight - height) / 2;

						Rectangle bounds = Rectangle.Empty;
						int dayPixels;
						float minuteWidth;
						bool knownMode = true;
						switch (mode)
						{
							case ViewMode.Week:
								dayPixels = dayWidth;
								// In week mode a day of 1440 minutes spans dayWidth; in day mode a
								// six-hour cell of 360 minutes spans dayWidth, so a minute is four
								// times wider.
								minuteWidth = dayWidth / 24f / 60f;
								break;
							case ViewMode.Day:
								dayPixels = dayWidth * 4;
								minuteWidth = dayWidth / 6f / 60f;
								break;
							// An unknown mode leaves the bounds empty, but the item is still added
							// to rows.
							default:
								dayPixels = 0;
								minuteWidth = 0f;
								knownMode = false;
								break;
						}

						if (knownMode)
						{
							// Duration in whole minutes, ignoring seconds, so sub-minute parts are
							// dropped.
							TimeSpan duration = item.Row.FinishDate.Subtract(item.Row.StartDate);
							int startMinutes = item.Row.StartDate.Hour * 60 + item.Row.StartDate.Minute;
							int durationMinutes = duration.Days * 24 * 60 + duration.Hours * 60 + duration.Minutes;
							// Example in week mode with dayWidth 20: a task three days after start
							// at 12:00 gives 60 + 720 * 20 / 1440 = 70, minus the scroll value.
							bounds = new Rectangle(startDay * dayPixels - hScroll.Value, top, 0, height);
							bounds.X = bounds.X + (int)(startMinutes * minuteWidth);
							// A milestone's width equals its height, which gives DrawDiamond a
							// square to fill.
							if (item.Row.State == TaskKind.Milestone)
							{
								bounds.Width = height;
							}
							else
							{
								bounds.Width = (int)(durationMinutes * minuteWidth);
								// Ordinary tasks with zero duration keep one pixel of width so
								// they stay visible and can be hit-tested; summaries may stay zero
								// wide.
								if (item.Row.State != TaskKind.Summary && bounds.Width == 0)
								{
									bounds.Width = 1;
								}
							}
						}

						item.Bounds = bounds;
						rows.Add(item);
					}
				}
				// Increments for every item, laid out or not, so rows that are off screen still
				// take up their vertical slot.
				currentRow++;
			}
		}

		/// <summary>
		/// Lays out bars in whole days: each covers its start day through its finish day at
		/// dayWidth per day, whatever the mode, and it has no check for links into the view.
		/// </summary>
		public void AssignRowRectangles()
		{
			foreach (RenderItem item in dataSource.RenderItems)
			{
				if (item.Row != null)
				{
					if (minDate > item.Row.StartDate)
					{
						minDate = item.Row.StartDate;
					}
					if (maxDate < item.Row.FinishDate)
					{
						maxDate = item.Row.FinishDate;
					}

					if ((item.Row.StartDate >= visibleStart && item.Row.StartDate <= visibleEnd)
						|| (item.Row.FinishDate >= visibleStart && item.Row.FinishDate <= visibleEnd)
						|| (item.Row.StartDate <= visibleStart && item.Row.FinishDate >= visibleEnd))
					{
						// Counts both end days, so a task that starts and finishes on the same day
						// is one day wide.
						int days = item.Row.FinishDate.Subtract(item.Row.StartDate).Days + 1;
						int startDay = item.Row.StartDate.Subtract(start).Days;
						int height;
						if (item.Row.State == TaskKind.Milestone)
						{
							height = rowHeight * 80 / 100;
						}
						else if (item.Row.State == TaskKind.Summary)
						{
							height = rowHeight * 30 / 100;
						}
						else
						{
							height = rowHeight * 60 / 100;
						}
						item.Bounds = new Rectangle(
							startDay * dayWidth - hScroll.Value,
							captionHeight + dayBarHeight + currentRow * rowHeight - verticalOffset + (rowHeight - height) / 2,
							days * dayWidth,
							height);
						rows.Add(item);
					}
				}
				currentRow++;
			}
		}

		/// <summary>
		/// Turns the horizontal scroll value into a date: whole days from start, then back to the
		/// previous Monday.
		/// </summary>
		private System.DateTime GetVisibleStartDate()
		{
			int days;
			if (mode == ViewMode.Day)
			{
				// Example in day mode with dayWidth 20: a value of 1200 gives 1200 / 20 / 4 = 15
				// days.
				days = hScroll.Value / dayWidth / 4;
			}
			else
			{
				days = hScroll.Value / dayWidth;
			}
			System.DateTime date = start.AddDays(days);
			// Snapping to Monday lets the week header and grid begin on a week boundary; a Tuesday
			// 15 days after a Monday start goes back to day 14.
			while (date.DayOfWeek != System.DayOfWeek.Monday)
			{
				date = date.AddDays(-1);
			}
			return date;
		}

		/// <summary>
		/// Returns the last date to paint, based on how many days the control width holds, plus a
		/// spare week.
		/// </summary>
		private System.DateTime GetVisibleEndDate(System.DateTime visibleStart)
		{
			int days;
			if (mode == ViewMode.Day)
			{
				days = base.Width / dayWidth * 4;
			}
			else
			{
				days = base.Width / dayWidth;
			}
			// Example in week mode: width 600 at dayWidth 20 holds 30 days, so the end is 37 days
			// after visibleStart; the spare week covers the days lost by snapping the start back
			// to Monday.
			return visibleStart.AddDays(days + 7);
		}

		/// <summary>
		/// Draws a details box for the first laid-out item under the cursor, at most one box per
		/// paint.
		/// </summary>
		private void PaintToolTip(Graphics graphics)
		{
			foreach (RenderItem item in rows)
			{
				// Uses the bounds computed at the last layout, so a hover matches what was
				// painted.
				if (!item.Bounds.Contains(new Point(mouseX, mouseY)))
				{
					continue;
				}
				StringBuilder text = new StringBuilder();
				Brush textBrush = Brushes.Black;
				if (item.Row.State == TaskKind.Milestone)
				{
					text.Append("Milestone\r\n");
				}
				else if (item.Row.State == TaskKind.Summary)
				{
					text.Append("Summary\r\n");
				}
				else
				{
					text.Append("Task\r\n");
				}
				text.Append(string.Format("Task: {0}\r\n", item.Row.TaskName));
				text.Append(string.Format("Start: {0}\r\n", item.Row.StartDate.ToString("ddd dd/MM/yy")));
				text.Append(string.Format("Finish: {0}\r\n", item.Row.FinishDate.ToString("ddd dd/MM/yy")));
				SizeF size = graphics.MeasureString(text.ToString(), font);
				int width = (int)size.Width;
				int height = (int)size.Height;

				// Prefers a box below and right of the cursor, 20 pixels away; the box must lie
				// fully inside the client area.
				if (base.ClientRectangle.Contains(new Rectangle(mouseX + 20, mouseY + 20, width, height)))
				{
					Rectangle box = new Rectangle(mouseX + 20, mouseY + 20, width, height);
					box.Inflate(2, 2);
					graphics.FillRectangle(Brushes.Cornsilk, box);
					graphics.DrawRectangle(Pens.Black, box);
					graphics.DrawString(text.ToString(), font, textBrush, new Point(mouseX + 20, mouseY + 20));
					break;
				}

				// Otherwise it tries above and left of the cursor; when neither fits, no box is
				// drawn.
				if (!base.ClientRectangle.Contains(new Rectangle(mouseX - width - 20, mouseY - height - 20, width, height)))
				{
					break;
				}
				Rectangle altBox = new Rectangle(mouseX - width - 20, mouseY - height - 20, width, height);
				altBox.Inflate(2, 2);
				graphics.FillRectangle(Brushes.Cornsilk, altBox);
				graphics.DrawRectangle(Pens.Black, altBox);
				graphics.DrawString(text.ToString(), font, textBrush, new Point(mouseX - width - 20, mouseY - height - 20));
				break;
			}
		}

		/// <summary>
		/// Lays out again before the base class repaints, so the painted bounds reflect the current
		/// scroll and data.
		/// </summary>
		public override void Refresh()
		{
			UpdateLayout();
			base.Refresh();
		}

		/// <summary>
		/// Paint order sets the stacking: background, grid, header, then the clipped body, then the
		/// hover box on top of everything.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			switch (mode)
			{
				case ViewMode.Week:
					cellsPerGroup = 7;
					PaintBackground(e.Graphics);
					PaintWeekGrid(e.Graphics);
					PaintWeekHeader(e.Graphics);
					// Clips out the caption and day bar so bars, links and the watermark scrolled
					// above the rows don't paint over the header.
					e.Graphics.SetClip(new Rectangle(0, captionHeight + dayBarHeight, base.Width, base.Height));
					PaintWatermark(e.Graphics);
					PaintTasks(e.Graphics);
					PaintLinks(e.Graphics);
					e.Graphics.ResetClip();
					break;
				case ViewMode.Day:
					cellsPerGroup = 4;
					PaintBackground(e.Graphics);
					PaintDayGrid(e.Graphics);
					PaintDayHeader(e.Graphics);
					e.Graphics.SetClip(new Rectangle(0, captionHeight + dayBarHeight, base.Width, base.Height));
					PaintWatermark(e.Graphics);
					PaintTasks(e.Graphics);
					PaintLinks(e.Graphics);
					e.Graphics.ResetClip();
					break;
			}
			// Drawn after the clip is reset, so the box may cover the header.
			PaintToolTip(e.Graphics);
		}

		/// <summary>
		/// Paints one caption per day across the window, each over four six-hour cells labelled 0,
		/// 6, 12 and 18.
		/// </summary>
		private void PaintDayHeader(Graphics graphics)
		{
			captionCounter = 0;
			System.DateTime day = visibleStart;
			int x = horizontalOffset;
			while (day < visibleEnd)
			{
				captionCounter++;
				Pen pen = new Pen(gridColor, 1f);
				SolidBrush textBrush = new SolidBrush(captionTextColor);
				SolidBrush cellBrush = new SolidBrush(captionBackColor);
				// A day group is dayWidth * cellsPerGroup wide, which matches the four-day-width
				// scale used for bars in day mode.
				int groupWidth = dayWidth * cellsPerGroup;
				// The gradient runs vertically at 90 degrees, so a rectangle at x 0 with the
				// caption height shades every group the same way.
				LinearGradientBrush captionBrush = new LinearGradientBrush(new Rectangle(0, 0, groupWidth, captionHeight), captionBackColor, captionBackColor2, 90f, true);
				graphics.FillRectangle(captionBrush, x, 0, groupWidth, captionHeight);
				graphics.DrawRectangle(pen, x, 0, groupWidth, captionHeight);
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				graphics.DrawString(day.ToString("ddd dd MMM"), boldFont, textBrush, new RectangleF(x, 0, groupWidth, captionHeight), format);

				// The switch places cell n at n * dayWidth within the group; only indices 0 to 3
				// are labelled.
				int cellOffset = 0;
				for (int index = 0; index < cellsPerGroup; index++)
				{
					string text = "";
					switch (index)
					{
						case 0:
							text = "0";
							cellOffset = 0;
							break;
						case 1:
							text = "6";
							cellOffset = dayWidth;
							break;
						case 2:
							text = "12";
							cellOffset = dayWidth * 2;
							break;
						case 3:
							text = "18";
							cellOffset = dayWidth * 3;
							break;
					}
					graphics.FillRectangle(cellBrush, x + cellOffset, captionHeight, dayWidth, dayBarHeight);
					graphics.DrawRectangle(pen, x + cellOffset, captionHeight, dayWidth, dayBarHeight);
					graphics.DrawString(text, boldFont, textBrush, new RectangleF(x + cellOffset, captionHeight, dayWidth, dayBarHeight), format);
				}
				pen.Dispose();
				textBrush.Dispose();
				cellBrush.Dispose();
				captionBrush.Dispose();
				format.Dispose();
				// Steps one day at a time while the group x advances by a full group width,
				// keeping captions aligned with the grid.
				x += groupWidth;
				day = day.AddDays(1);
			}
		}

		/// <summary>
		/// Paints the day-mode body: alternating row bands, weekend shading and a separator line at
		/// each day boundary.
		/// </summary>
		private void PaintDayGrid(Graphics graphics)
		{
			int x = horizontalOffset;
			int rowCount;
			// Reading RowCount with no data source throws, and this catch turns it into zero rows.
			try
			{
				rowCount = dataSource.RowCount;
			}
			catch
			{
				rowCount = 0;
			}
			int gridHeight = rowCount * rowHeight;
			int gridTop = captionHeight + dayBarHeight + 1;
			System.DateTime day = visibleStart;
			Pen separatorPen = new Pen(weekSeparatorColor, 1f);
			SolidBrush alternateBrush = new SolidBrush(alternateBackColor);
			SolidBrush rowBrush = new SolidBrush(ganttBackColor);
			Pen rowPen = new Pen(rowLineColor);
			SolidBrush weekendBrush = new SolidBrush(weekendColor);

			for (int row = 0; row < rowCount; row++)
			{
				int y = gridTop + rowHeight * row - verticalOffset;
				// Odd rows use the alternate colour and even rows the gantt background, which
				// gives striped rows.
				if (row % 2 != 0)
				{
					graphics.FillRectangle(alternateBrush, 0, y, base.Width, rowHeight);
				}
				else
				{
					graphics.FillRectangle(rowBrush, 0, y, base.Width, rowHeight);
				}
				if (fillRows)
				{
					graphics.DrawLine(rowPen, 0, y, base.Width, y);
				}
			}

			// Walks the visible days with the same x steps as PaintDayHeader.
			while (day < visibleEnd)
			{
				for (int cell = 0; cell < cellsPerGroup; cell++)
				{
					// Every one of the four cells of a Saturday or Sunday is shaded.
					if (fillWeekEnds && (day.DayOfWeek == System.DayOfWeek.Saturday || day.DayOfWeek == System.DayOfWeek.Sunday))
					{
						graphics.FillRectangle(weekendBrush, x + dayWidth * cell, gridTop + 1 - verticalOffset, dayWidth, gridHeight);
					}
				}
				graphics.DrawLine(separatorPen, x, gridTop - verticalOffset, x, gridTop + gridHeight - verticalOffset);
				x += dayWidth * cellsPerGroup;
				day = day.AddDays(1);
			}

			// When row lines are on, they are drawn again with the week separator pen over the
			// first pass.
			for (int row = 0; row < rowCount; row++)
			{
				if (fillRows)
				{
					int y = gridTop + rowHeight * row - verticalOffset;
					graphics.DrawLine(separatorPen, 0, y, base.Width, y);
				}
			}
			// Closes the bottom of the last row.
			graphics.DrawLine(separatorPen, 0, gridTop + gridHeight - verticalOffset, base.Width, gridTop + gridHeight - verticalOffset);
			separatorPen.Dispose();
			alternateBrush.Dispose();
			rowBrush.Dispose();
			rowPen.Dispose();
			weekendBrush.Dispose();
		}

		/// <summary>
		/// Draws each laid-out item by kind: a diamond for a milestone, a black bar with downward
		/// end caps for a summary, and a shaded bar with a progress strip for a task.
		/// </summary>
		private void PaintTasks(Graphics graphics)
		{
			// The container brackets the drawing so the graphics state is restored at the end.
			GraphicsContainer container = graphics.BeginContainer();
			Pen borderPen = new Pen(taskBorderColor, 1f);
			foreach (RenderItem item in rows)
			{
				if (item.Row.State == TaskKind.Milestone)
				{
					DrawDiamond(graphics, item.Bounds, Color.Black);
				}
				else if (item.Row.State == TaskKind.Summary)
				{
					Rectangle bar = item.Bounds;
					graphics.FillRectangle(Brushes.Black, bar);
					// Example: rowHeight 20, dayBarHeight 20 and a 6-pixel summary give padding 7
					// and capSize 8, so each cap is a 16-pixel-wide, 8-pixel-deep triangle under
					// the bar end.
					int padding = (rowHeight - bar.Height) / 2;
					int capSize = dayBarHeight - padding - 5;

					Point leftCorner = new Point(bar.X, bar.Y + bar.Height);
					Point[] leftCap = new Point[3];
					leftCap[0] = new Point(leftCorner.X - capSize, bar.Y + bar.Height);
					leftCap[1] = new Point(leftCorner.X + capSize, bar.Y + bar.Height);
					leftCap[2] = new Point(leftCorner.X, bar.Y + bar.Height + capSize);
					graphics.FillPolygon(Brushes.Black, leftCap);
					// Also widens the bar by capSize past each end, so the caps join the bar.
					graphics.FillRectangle(Brushes.Black, leftCap[0].X, bar.Y, leftCap[1].X - leftCap[0].X, bar.Height);

					Point rightCorner = new Point(bar.X + bar.Width, bar.Y + bar.Height);
					Point[] rightCap = new Point[3];
					rightCap[0] = new Point(rightCorner.X - capSize, bar.Y + bar.Height);
					rightCap[1] = new Point(rightCorner.X + capSize, bar.Y + bar.Height);
					rightCap[2] = new Point(rightCorner.X, bar.Y + bar.Height + capSize);
					graphics.FillPolygon(Brushes.Black, rightCap);
					graphics.FillRectangle(Brushes.Black, rightCap[0].X, bar.Y, rightCap[1].X - rightCap[0].X, bar.Height);
				}
				else
				{
					// The bar gradient is sized to the item's bounds, so each bar is shaded across
					// its own height.
					using (LinearGradientBrush barBrush = new LinearGradientBrush(item.Bounds, taskBackColor, taskBackColor2, 270f, true))
					{
						graphics.FillRectangle(barBrush, item.Bounds);
					}
					graphics.DrawRectangle(borderPen, item.Bounds);
					// PercentComplete of 50 fills half the width. The progress strip is the middle third
					// of the bar's height.
					float progressWidth = item.Bounds.Width / 100f * item.Row.PercentComplete;
					float progressHeight = item.Bounds.Height / 3f;
					Rectangle progress = item.Bounds;
					progress.Height = (int)progressHeight;
					progress.Width = (int)progressWidth;
					progress.Y = progress.Y + (int)progressHeight;
					graphics.FillRectangle(Brushes.Black, progress);
				}

				// A resource name, when present, is drawn 20 pixels right of the bar's end at the
				// bar's top.
				if (item.Row.ResourceName.Length <= 0)
				{
					continue;
				}
				Rectangle labelArea = item.Bounds;
				labelArea.X = item.Bounds.Right + 20;
				graphics.DrawString(item.Row.ResourceName, boldFont, Brushes.Black, labelArea.X, labelArea.Y);
			}
			borderPen.Dispose();
			graphics.EndContainer(container);
		}

		/// <summary>
		/// Draws each dependency between two laid-out items as a blue elbow line with an arrowhead.
		/// </summary>
		private void PaintLinks(Graphics graphics)
		{
			if (dataSource == null || dataSource.AssignmentViews == null)
			{
				return;
			}
			AssignmentBase[] assignments = dataSource.AssignmentViews;
			Pen pen = new Pen(Color.Blue);
			pen.Width = 1f;
			for (int index = 0; index < assignments.Length; index++)
			{
				AssignmentBase assignment = assignments[index];
				int gap = 5;
				// Links are looked up in rows, not in the data source, so both ends must have been
				// laid out; LayoutTaskBars keeps some off-screen predecessors for this.
				RenderItem predecessor = rows.FindByKey(assignment.PredecessorId);
				if (predecessor == null)
				{
					continue;
				}
				RenderItem successor = rows.FindByKey(assignment.SuccessorId);
				if (successor == null)
				{
					continue;
				}
				switch (assignment.LinkType)
				{
					case LinkType.FinishToFinish:
						DrawFinishToFinishLink(graphics, pen, predecessor, successor, gap);
						break;
					case LinkType.StartToStart:
						// Start-to-start links use a 10-pixel gap instead of 5, putting their
						// elbow further left of the bars.
						DrawStartToStartLink(graphics, pen, predecessor, successor, gap + 5);
						break;
					case LinkType.FinishToStart:
						DrawFinishToStartLink(graphics, pen, predecessor, successor, gap);
						break;
					case LinkType.StartToFinish:
						DrawStartToFinishLink(graphics, pen, predecessor, successor, gap);
						break;
				}
			}
			pen.Dispose();
		}

		/// <summary>
		/// Goes left from the predecessor's start, up or down to 5 pixels above the successor,
		/// across past the successor's right edge, down to its middle, and back left to a
		/// left-pointing arrow at its end.
		/// </summary>
		private void DrawStartToFinishLink(Graphics graphics, Pen pen, RenderItem predecessor, RenderItem successor, int gap)
		{
			Rectangle from = predecessor.Bounds;
			Rectangle to = successor.Bounds;
			int margin = 2 * gap;
			int rise = 5;
			int offset;
			// The right-hand elbow is at least 2 * gap past the successor; for gap 5, a successor
			// ending 30 pixels past the predecessor gives an offset of 40.
			if (to.Right - from.Right >= 2 * gap)
			{
				offset = to.Right - from.Right + 2 * gap;
			}
			else
			{
				offset = 2 * gap;
			}
			// Bottom minus half the height is the vertical middle of each bar.
			int fromMiddle = from.Bottom - from.Height / 2;
			int toMiddle = to.Bottom - to.Height / 2;
			graphics.DrawLine(pen, new Point(from.Left, fromMiddle), new Point(from.Left - margin, fromMiddle));
			graphics.DrawLine(pen, new Point(from.Left - margin, fromMiddle), new Point(from.Left - margin, to.Top - rise));
			graphics.DrawLine(pen, new Point(from.Left - margin, to.Top - rise), new Point(to.Right + offset, to.Top - rise));
			graphics.DrawLine(pen, new Point(to.Right + offset, to.Top - rise), new Point(to.Right + offset, toMiddle));
			graphics.DrawLine(pen, new Point(to.Right + offset, toMiddle), new Point(to.Right, toMiddle));
			DrawLeftArrow(graphics, new Point(to.Right, toMiddle), pen.Color);
		}

		/// <summary>
		/// Goes from the predecessor's end to an elbow, then to the successor's middle, and back
		/// left to a left-pointing arrow on the successor's end.
		/// </summary>
		private void DrawFinishToFinishLink(Graphics graphics, Pen pen, RenderItem predecessor, RenderItem successor, int gap)
		{
			Rectangle from = predecessor.Bounds;
			Rectangle to = successor.Bounds;
			int offset;
			// Keeps the elbow 2 * gap clear of both ends; with gap 5, from.Right 100 and to.Right
			// 130 give offset 40, so the elbow sits at x 140, 10 pixels past the successor.
			if (to.Right - from.Right < 2 * gap)
			{
				offset = 2 * gap;
			}
			else
			{
				offset = to.Right - from.Right + 2 * gap;
			}
			int fromMiddle = from.Bottom - from.Height / 2;
			int toMiddle = to.Bottom - to.Height / 2;
			graphics.DrawLine(pen, new Point(from.Right, fromMiddle), new Point(from.Right + offset, fromMiddle));
			graphics.DrawLine(pen, new Point(from.Right + offset, fromMiddle), new Point(from.Right + offset, toMiddle));
			graphics.DrawLine(pen, new Point(from.Right + offset, toMiddle), new Point(to.Right, toMiddle));
			DrawLeftArrow(graphics, new Point(to.Right, toMiddle), pen.Color);
		}

		/// <summary>
		/// Goes right from the predecessor's end, then vertically to the successor's top, with a
		/// downward arrow touching that top.
		/// </summary>
		private void DrawFinishToStartLink(Graphics graphics, Pen pen, RenderItem predecessor, RenderItem successor, int gap)
		{
			Rectangle from = predecessor.Bounds;
			Rectangle to = successor.Bounds;
			int offset;
			// The drop lands at the successor's left edge when it starts at least gap pixels after
			// the predecessor ends; from.Right 100 and to.Left 140 give offset 40. Otherwise the
			// drop is gap pixels past the predecessor's end.
			if (to.Left - from.Right < gap)
			{
				offset = gap;
			}
			else
			{
				offset = to.Left - from.Right;
			}
			int fromMiddle = from.Bottom - from.Height / 2;
			graphics.DrawLine(pen, new Point(from.Right, fromMiddle), new Point(from.Right + offset, fromMiddle));
			graphics.DrawLine(pen, new Point(from.Right + offset, fromMiddle), new Point(from.Right + offset, to.Top));
			DrawDownArrow(graphics, new Point(from.Right + offset, to.Top), pen.Color);
		}

		/// <summary>
		/// Goes left from the predecessor's start by gap, vertically to the successor's middle,
		/// then right to a right-pointing arrow at the successor's start.
		/// </summary>
		private void DrawStartToStartLink(Graphics graphics, Pen pen, RenderItem predecessor, RenderItem successor, int gap)
		{
			Rectangle from = predecessor.Bounds;
			Rectangle to = successor.Bounds;
			int fromMiddle = from.Bottom - from.Height / 2;
			int toMiddle = to.Bottom - to.Height / 2;
			graphics.DrawLine(pen, new Point(from.Left, fromMiddle), new Point(from.Left - gap, fromMiddle));
			graphics.DrawLine(pen, new Point(from.Left - gap, fromMiddle), new Point(from.Left - gap, toMiddle));
			graphics.DrawLine(pen, new Point(from.Left - gap, toMiddle), new Point(to.Left, toMiddle));
			DrawRightArrow(graphics, new Point(to.Left, toMiddle), pen.Color);
		}

		/// <summary>
		/// Fills a triangle whose tip is on the given point and whose 12-pixel base sits 6 pixels
		/// above it.
		/// </summary>
		private void DrawDownArrow(Graphics graphics, Point tip, Color color)
		{
			int halfWidth = 6;
			int height = 6;
			Point[] points = new Point[3];
			points[0] = new Point(tip.X, tip.Y);
			points[1] = new Point(tip.X - halfWidth, tip.Y - height);
			points[2] = new Point(tip.X + halfWidth, tip.Y - height);
			using (SolidBrush brush = new SolidBrush(color))
			{
				graphics.FillPolygon(brush, points);
			}
		}

		/// <summary>
		/// Fills a triangle pointing right, with the tip on the given point and the base 6 pixels
		/// to the left.
		/// </summary>
		private void DrawRightArrow(Graphics graphics, Point tip, Color color)
		{
			int halfHeight = 6;
			int length = 6;
			Point[] points = new Point[3];
			points[0] = new Point(tip.X, tip.Y);
			points[1] = new Point(tip.X - length, tip.Y - halfHeight);
			points[2] = new Point(tip.X - length, tip.Y + length);
			using (SolidBrush brush = new SolidBrush(color))
			{
				graphics.FillPolygon(brush, points);
			}
		}

		/// <summary>
		/// Fills a triangle pointing left, with the tip on the given point and the base 6 pixels to
		/// the right, so the tip touches a bar's right edge.
		/// </summary>
		private void DrawLeftArrow(Graphics graphics, Point tip, Color color)
		{
			int halfHeight = 6;
			int length = 6;
			Point[] points = new Point[3];
			points[0] = new Point(tip.X, tip.Y);
			points[1] = new Point(tip.X + length, tip.Y - halfHeight);
			points[2] = new Point(tip.X + length, tip.Y + length);
			using (SolidBrush brush = new SolidBrush(color))
			{
				graphics.FillPolygon(brush, points);
			}
		}

		/// <summary>
		/// Draws a milestone as a diamond filling the bounds.
		/// </summary>
		private void DrawDiamond(Graphics graphics, Rectangle bounds, Color color)
		{
			// Corners run top, right, bottom, left at the midpoints of the edges of the bounds.
			Point[] points = new Point[4];
			points[0] = new Point(bounds.Left + bounds.Width / 2, bounds.Top);
			points[1] = new Point(bounds.Right, bounds.Top + bounds.Height / 2);
			points[2] = new Point(bounds.Left + bounds.Width / 2, bounds.Bottom);
			points[3] = new Point(bounds.Left, bounds.Top + bounds.Height / 2);
			using (SolidBrush brush = new SolidBrush(color))
			{
				graphics.FillPolygon(brush, points);
			}
		}

		/// <summary>
		/// Fills the whole control first, so areas with no rows show the background colour.
		/// </summary>
		private void PaintBackground(Graphics graphics)
		{
			using (SolidBrush brush = new SolidBrush(backgroundColor))
			{
				graphics.FillRectangle(brush, 0, 0, base.Width, base.Height);
			}
		}

		/// <summary>
		/// The watermark is loaded from an embedded resource on first use and cached as a copy, since
		/// a bitmap read from a stream needs that stream for its lifetime. A missing resource makes
		/// the stream null and the Bitmap constructor throws.
		/// </summary>
		private void PaintWatermark(Graphics graphics)
		{
			if (waterMark == null)
			{
				System.IO.Stream stream = base.GetType().Assembly.GetManifestResourceStream("Evverio.Gant.watermark.png");
				using (System.Drawing.Bitmap loaded = new System.Drawing.Bitmap(stream))
				{
					waterMark = new System.Drawing.Bitmap(loaded);
				}
				stream.Close();
			}
			// Drawn at natural size in the bottom-right corner, under the bars and inside the body
			// clip.
			graphics.DrawImage(waterMark, base.Width - waterMark.Width, base.Height - waterMark.Height, waterMark.Width, waterMark.Height);
		}

		/// <summary>
		/// Paints one caption per week across the window, dated by its Monday, above seven
		/// day-letter cells.
		/// </summary>
		private void PaintWeekHeader(Graphics graphics)
		{
			// visibleStart is always a Monday, so the letters line up with the week's days.
			string[] dayNames = new string[] { "M", "T", "W", "T", "F", "S", "S" };
			captionCounter = 0;
			System.DateTime week = visibleStart;
			int x = horizontalOffset;
			// Steps by seven days and seven day widths, the same steps as PaintWeekGrid.
			while (week < visibleEnd)
			{
				captionCounter++;
				Pen pen = new Pen(gridColor, 1f);
				SolidBrush textBrush = new SolidBrush(captionTextColor);
				SolidBrush cellBrush = new SolidBrush(captionBackColor);
				LinearGradientBrush captionBrush = new LinearGradientBrush(new Rectangle(0, 0, dayWidth * 7, captionHeight), captionBackColor, captionBackColor2, 90f, true);
				graphics.FillRectangle(captionBrush, x, 0, dayWidth * 7, captionHeight);
				graphics.DrawRectangle(pen, x, 0, dayWidth * 7, captionHeight);
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				graphics.DrawString(week.ToString("dd-MMM-yyyy"), boldFont, textBrush, new RectangleF(x, 0, dayWidth * 7, captionHeight), format);

				// Each cell is one dayWidth wide, matching the week-mode bar scale.
				for (int index = 0; index < 7; index++)
				{
					int cellOffset = dayWidth * index;
					graphics.FillRectangle(cellBrush, x + cellOffset, captionHeight, dayWidth, dayBarHeight);
					graphics.DrawRectangle(pen, x + cellOffset, captionHeight, dayWidth, dayBarHeight);
					graphics.DrawString(dayNames[index], boldFont, textBrush, new RectangleF(x + cellOffset, captionHeight, dayWidth, dayBarHeight), format);
				}
				pen.Dispose();
				textBrush.Dispose();
				cellBrush.Dispose();
				captionBrush.Dispose();
				format.Dispose();
				x += dayWidth * 7;
				week = week.AddDays(7);
			}
		}

		/// <summary>
		/// Paints the week-mode body: row bands, weekend shading, and week, Sunday and optional day
		/// lines.
		/// </summary>
		private void PaintWeekGrid(Graphics graphics)
		{
			int x = horizontalOffset;
			int rowCount;
			try
			{
				rowCount = dataSource.RowCount;
			}
			catch
			{
				rowCount = 0;
			}
			int gridHeight = rowCount * rowHeight;
			int gridTop = captionHeight + dayBarHeight + 1;
			System.DateTime week = visibleStart;
			Pen columnPen = new Pen(verticalGridColor);
			Pen separatorPen = new Pen(weekSeparatorColor, 1f);
			SolidBrush alternateBrush = new SolidBrush(alternateBackColor);
			SolidBrush rowBrush = new SolidBrush(ganttBackColor);
			Pen rowPen = new Pen(rowLineColor);
			SolidBrush weekendBrush = new SolidBrush(weekendColor);

			// Same row banding as PaintDayGrid: odd rows use the alternate colour.
			for (int row = 0; row < rowCount; row++)
			{
				int y = gridTop + rowHeight * row - verticalOffset;
				if (row % 2 != 0)
				{
					graphics.FillRectangle(alternateBrush, 0, y, base.Width, rowHeight);
				}
				else
				{
					graphics.FillRectangle(rowBrush, 0, y, base.Width, rowHeight);
				}
				if (fillRows)
				{
					graphics.DrawLine(rowPen, 0, y, base.Width, y);
				}
			}

			// A separator line is drawn at each week's Monday edge.
			while (week < visibleEnd)
			{
				graphics.DrawLine(separatorPen, x, gridTop - verticalOffset, x, gridTop + gridHeight - verticalOffset);
				for (int weekday = 1; weekday < 7; weekday++)
				{
					int dayX = x + dayWidth * weekday;
					// Indices 5 and 6 are Saturday and Sunday, counted from the Monday at x.
					if (fillWeekEnds && weekday >= 5)
					{
						graphics.FillRectangle(weekendBrush, dayX, gridTop + 1 - verticalOffset, dayWidth, gridHeight);
					}
					// The line at the start of Sunday is always drawn; the other day lines depend
					// on FillVerticalLines.
					if (weekday == 6)
					{
						graphics.DrawLine(columnPen, dayX, gridTop - verticalOffset, dayX, gridTop + gridHeight - verticalOffset);
					}
					if (fillColumns && weekday < 6)
					{
						graphics.DrawLine(columnPen, dayX, gridTop - verticalOffset, dayX, gridTop + gridHeight - verticalOffset);
					}
				}
				x += dayWidth * 7;
				week = week.AddDays(7);
			}

			// When row lines are on, they are drawn again with the week separator pen over the
			// first pass.
			for (int row = 0; row < rowCount; row++)
			{
				if (fillRows)
				{
					int y = gridTop + rowHeight * row - verticalOffset;
					graphics.DrawLine(separatorPen, 0, y, base.Width, y);
				}
			}
			graphics.DrawLine(separatorPen, 0, gridTop + gridHeight - verticalOffset, base.Width, gridTop + gridHeight - verticalOffset);
			separatorPen.Dispose();
			alternateBrush.Dispose();
			rowBrush.Dispose();
			rowPen.Dispose();
			weekendBrush.Dispose();
			columnPen.Dispose();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void NoOpHandler(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Stores the cursor and invalidates the whole control, so the hover box follows the mouse;
		/// this repaint reuses the last layout.
		/// </summary>
		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			mouseX = e.X;
			mouseY = e.Y;
			Invalidate();
		}

		/// <summary>
		/// Subscribed to the data source by SetDataSource; a data change relays out and repaints.
		/// </summary>
		public void HandleDataChanged(object sender, System.EventArgs e)
		{
			UpdateLayout();
			Invalidate();
		}

		/// <summary>
		/// Lays out again without repainting, so the new bounds show on the next paint.
		/// </summary>
		private void HandleLayoutChange(object sender, System.EventArgs e)
		{
			UpdateLayout();
		}

		/// <summary>
		/// Clears cachedRows, then lays out and repaints against the horizontal scroll bar's value.
		/// </summary>
		private void HandleHorizontalScroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			cachedRows.Items.Clear();
			UpdateLayout();
			Invalidate();
		}

		private void HandleVerticalScroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Listeners see the event before this control moves its own rows.
			if (Scroll != null)
			{
				Scroll(sender, e);
			}
			// The scroll bar counts rows, so the pixel offset is rows times rowHeight; a value of
			// 3 with rowHeight 20 moves the rows up 60 pixels.
			verticalOffset = e.NewValue * rowHeight;
			UpdateLayout();
			Invalidate();
		}

		/// <summary>
		/// Goes back to the first row, where the grid stands once a project is loaded.
		/// </summary>
		public void ScrollToFirstRow()
		{
			vScroll.Value = 0;
			verticalOffset = 0;
		}

		/// <summary>
		/// Switches to day mode, keeping about the same date at the left edge.
		/// </summary>
		public void ZoomIn()
		{
			if (mode != ViewMode.Day)
			{
				mode = ViewMode.Day;
				UpdateLayout();
				// UpdateLayout has already raised Maximum fourfold, so the scaled value is in
				// range; a value of 280 becomes 1120, the same date at four times the scale.
				hScroll.Value = hScroll.Value * 4;
			}
		}

		/// <summary>
		/// Switches back to week mode and divides the scroll value by four, so about the same date
		/// stays near the left edge.
		/// </summary>
		public void ZoomOut()
		{
			if (mode != ViewMode.Week)
			{
				mode = ViewMode.Week;
				UpdateLayout();
				hScroll.Value = hScroll.Value / 4;
			}
		}

		/// <summary>
		/// The laid-out items as of the last layout, not the full data source.
		/// </summary>
		public RenderItemCollection Rows
		{
			get
			{
				return rows;
			}
		}

		/// <summary>
		/// Moves the Changed subscription from the old source to the new one, so only one source
		/// triggers relayouts; it does not lay out itself.
		/// </summary>
		public void SetDataSource(ref ChangeNotifier dataSource)
		{
			if (this.dataSource != null)
			{
				this.dataSource.Changed -= new ChangeNotifier.ChangedHandler(HandleDataChanged);
			}
			this.dataSource = dataSource;
			this.dataSource.Changed += new ChangeNotifier.ChangedHandler(HandleDataChanged);
		}

		[
			Description("What pen to draw the vertical grid lines with."),
			Category("Colors")
		]
		public System.Drawing.Color VerticalGridColor
		{
			get
			{
				return verticalGridColor;
			}
			set
			{
				verticalGridColor = value;
			}
		}
		
		
		[
			Category("Colors"),
			Description("What pen to draw the vertical grid lines with.")
		]
		public System.Drawing.Color RowLineColor
		{
			get
			{
				return rowLineColor;
			}
			set
			{
				rowLineColor = value;
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the color that weekends are rendered in.")
		]
		public System.Drawing.Color WeekendColor
		{
			get
			{
				return weekendColor;
			}
			set
			{
				weekendColor = value;
			}
		}
		
		
		[
			Description("Fill in weekends with color."),
			Category("Colors")
		]
		public bool FillWeekends
		{
			get
			{
				return fillWeekEnds;
			}
			set
			{
				fillWeekEnds = value;
			}
		}
		
		
		[
			Description("Fill in vertical grid lines with color."),
			Category("Colors")
		]
		public bool FillVerticalLines
		{
			get
			{
				return fillColumns;
			}
			set
			{
				fillColumns = value;
			}
		}
		
		
		[
			Description("Fill in vertical grid lines with color."),
			Category("Colors")
		]
		public bool FillHorizontalLines
		{
			get
			{
				return fillRows;
			}
			set
			{
				fillRows = value;
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the color of the text that appears in the top caption.")
		]
		public System.Drawing.Color CaptionTextColor
		{
			get
			{
				return captionTextColor;
			}
			set
			{
				captionTextColor = value;
			}
		}
		
		
		[
			Description("Indicates the background color of the top caption."),
			Category("Colors")
		]
		public System.Drawing.Color CaptionBackColor
		{
			get
			{
				return captionBackColor;
			}
			set
			{
				captionBackColor = value;
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the background color2 of the top caption.")
		]
		public System.Drawing.Color CaptionBackColor2
		{
			get
			{
				return captionBackColor2;
			}
			set
			{
				captionBackColor2 = value;
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the color of the grid lines.")
		]
		public System.Drawing.Color GridColor
		{
			get
			{
				return gridColor;
			}
			set
			{
				gridColor = value;
			}
		}


		/// <summary>
		/// Read at the next layout and paint, since this setter neither relays out nor repaints.
		/// </summary>
		[
			Description("Indicates the caption height."),
			Category("Layout")
		]
		public int CaptionHeight
		{
			get
			{
				return captionHeight;
			}
			set
			{
				captionHeight = value;
			}
		}
		
		
		[
			Category("Layout"),
			Description("Indicates the height of the day bar.")
		]
		public int DayBarHeight
		{
			get
			{
				return dayBarHeight;
			}
			set
			{
				dayBarHeight = value;
			}
		}
		
		
		/// <summary>
		/// Must be above zero, because UpdateLayout divides by it; it is read at the next layout.
		/// </summary>
		[
			Description("Indicates the height of the data row."),
			Category("Layout")
		]
		public int RowHeight
		{
			get
			{
				return rowHeight;
			}
			set
			{
				rowHeight = value;
			}
		}
		
		
		[
			Category("Data"),
			Description("Indicates the start date for the control.")
		]
		public DateTime StartDate
		{
			get
			{
				return start;
			}
			set
			{
				// Snaps back to the Monday on or before the value, so a Wednesday becomes the
				// Monday two days earlier.
				DateTime temp = value;
				while (temp.DayOfWeek != DayOfWeek.Monday)
				{
					temp = temp.AddDays(-1);
				}
				start = temp;
				UpdateLayout();
			}
		}
		
		
		[
			Category("Data"),
			Description("Indicates the end date for the control.")
		]
		public DateTime EndDate
		{
			get
			{
				return finish;
			}
			set
			{
				// Snaps forward to the Monday on or after the value; a Monday stays as it is.
				DateTime temp = value;
				while (temp.DayOfWeek != DayOfWeek.Monday)
				{
					temp = temp.AddDays(1);
				}
				finish = temp;
				UpdateLayout();
			}
		}
		
		
		[
			Description("Indicates the width of each day."),
			Category("Layout")
		]
		public int DayWidth
		{
			get
			{
				return dayWidth;
			}
			// Every pixel position scales with it, so bounds are rebuilt at once; a zero value
			// would divide by zero in GetVisibleStartDate.
			set
			{
				dayWidth = value;
				UpdateLayout();
			}
		}
		
		
		[
			Description("Indicates the Color of the lines that seperate each day."),
			Category("Colors")
		]
		public System.Drawing.Color DaySeparatorColor
		{
			get
			{
				return daySeparatorColor;
			}
			set
			{
				daySeparatorColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Description("Indicates the Color of the lines that seperate each week."),
			Category("Colors")
		]
		public System.Drawing.Color WeekSeparatorColor
		{
			get
			{
				return weekSeparatorColor;
			}
			set
			{
				weekSeparatorColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Description("Indicates the Color of the controls background."),
			Category("Colors")
		]
		public System.Drawing.Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the Color of the background of the gant.")
		]
		public System.Drawing.Color GanttBackColor
		{
			get
			{
				return ganttBackColor;
			}
			set
			{
				ganttBackColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the Alternate Color of the background of the gant.")
		]
		public System.Drawing.Color AlternateBackColor
		{
			get
			{
				return alternateBackColor;
			}
			set
			{
				alternateBackColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Description("Indicates the Color of the background of a gant/task."),
			Category("Colors")
		]
		public System.Drawing.Color TaskBackColor
		{
			get
			{
				return taskBackColor;
			}
			set
			{
				taskBackColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the Color2 of the background of a gant/task.")
		]
		public System.Drawing.Color TaskBackColor2
		{
			get
			{
				return taskBackColor2;
			}
			set
			{
				taskBackColor2 = value;
				UpdateLayout();
			}
		}
		
		
		[
			Category("Colors"),
			Description("Indicates the Color of the border of a gant/task.")
		]
		public System.Drawing.Color TaskBorderColor
		{
			get
			{
				return taskBorderColor;
			}
			set
			{
				taskBorderColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Description("Indicates the Color of the text in a gant/task."),
			Category("Colors")
		]
		public System.Drawing.Color TaskTextColor
		{
			get
			{
				return taskTextColor;
			}
			set
			{
				taskTextColor = value;
				UpdateLayout();
			}
		}
		
		
		[
			Description("Indicates the Color of the text in a gant/task."),
			Category("Colors")
		]
		public System.Drawing.Color TaskLabelColor
		{
			get
			{
				return taskLabelColor;
			}
			set
			{
				taskLabelColor = value;
				UpdateLayout();
			}
		}
	}

}
