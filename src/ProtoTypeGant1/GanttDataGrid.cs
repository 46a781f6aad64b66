using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ProtoTypeGant1
{
	public delegate void CellEditedHandler(object sender, CellEditedEventArgs e);
	public delegate void ImageClickedHandler(object sender, ImageClickedEventArgs e);

	public class CellEditedEventArgs : EventArgs
	{
		public readonly int ImageIndex;
		public readonly int rowIndex;

		public CellEditedEventArgs(int imageIndex, int rowIndex)
		{
			this.ImageIndex = imageIndex;
			this.rowIndex = rowIndex;
		}
	}

	public class ImageClickedEventArgs : EventArgs
	{
		public readonly int rowIndex;
		public readonly int columnIndex;

		public ImageClickedEventArgs(int rowIndex, int columnIndex)
		{
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}
	}

	/// <summary>
	/// The task grid; the chart scrolls it through HandleVertScroll.
	/// </summary>
	public class GanttDataGrid : DataGrid
	{
		public void HandleVertScroll(object sender, ScrollEventArgs e)
		{
			GridVScrolled(sender, e);
		}

		/// <summary>
		/// Mono's DataGrid ends the current edit of its list when it loses focus, and moves to and
		/// repaints its current row on a click or a key press, in the grid or in its edit box; each
		/// throws while no project is bound or its list is empty (after Close, or with the rows left
		/// from a file that failed to load), so the grid lets them pass then.
		/// </summary>
		private bool HasRows
		{
			get { return ListManager != null && ListManager.Count > 0; }
		}

		protected override void OnLeave(EventArgs e)
		{
			if (HasRows)
				base.OnLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (HasRows)
				base.OnMouseDown(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			return HasRows && base.ProcessDialogKey(keyData);
		}

		protected override bool ProcessKeyPreview(ref Message m)
		{
			return HasRows && base.ProcessKeyPreview(ref m);
		}
	}

	/// <summary>
	/// A read-only column that paints images and reports a click on a cell of its own.
	/// </summary>
	public abstract class ImageColumnBase : DataGridColumnStyle
	{
		protected const int ImageSize = 16;

		protected abstract void PaintCell(Graphics g, Rectangle bounds, string text, int rowNum, Brush foreBrush);

		protected abstract void CellClicked(Rectangle bounds, string text, int rowNum, Point point);

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			if (value != null)
				value.MouseDown += new MouseEventHandler(GridMouseDown);
		}

		private void GridMouseDown(object sender, MouseEventArgs e)
		{
			DataGrid grid = (DataGrid)sender;
			DataGrid.HitTestInfo hit = grid.HitTest(e.X, e.Y);
			// A table style that BindGrid has since replaced still listens; only the grid's own
			// style answers (Mono's TableStyles.Contains matches any style of the same name).
			if (hit.Type != DataGrid.HitTestType.Cell || grid.TableStyles[DataGridTableStyle.MappingName] != DataGridTableStyle
				|| DataGridTableStyle.GridColumnStyles.IndexOf(this) != hit.Column)
				return;
			CurrencyManager source = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
			string text = (string)GetColumnValueAtRow(source, hit.Row);
			CellClicked(grid.GetCellBounds(hit.Row, hit.Column), text, hit.Row, new Point(e.X, e.Y));
		}

		protected static Rectangle ImageBounds(Rectangle cell, int x)
		{
			return new Rectangle(x, cell.Y + (cell.Height - ImageSize) / 2, ImageSize, ImageSize);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			g.FillRectangle(backBrush, bounds);
			// While the grid catches up with a shorter list it paints rows that are gone, whose
			// value is DBNull.
			string text = GetColumnValueAtRow(source, rowNum) as string;
			if (text != null)
				PaintCell(g, bounds, text, rowNum, foreBrush);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			Paint(g, bounds, source, rowNum, Brushes.White, Brushes.Black, alignToRight);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		protected override void Abort(int rowNum)
		{
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			return true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
		}

		protected override int GetMinimumHeight()
		{
			return ImageSize + 2;
		}

		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return ImageSize + 2;
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(Width, ImageSize + 2);
		}
	}

	/// <summary>
	/// Paints the bitmaps named by the comma-separated ids of a row's Icons text, e.g. "2,1";
	/// a click on one raises CellEdited with its id.
	/// </summary>
	public class ImageListColumnStyle : ImageColumnBase
	{
		public event CellEditedHandler CellEdited;
		private Hashtable bitmaps = new Hashtable();

		public void RegisterBitmap(int id, Bitmap bitmap)
		{
			bitmaps[id] = bitmap;
		}

		private static Rectangle IconBounds(Rectangle cell, int position)
		{
			return ImageBounds(cell, cell.X + 2 + position * (ImageSize + 2));
		}

		protected override void PaintCell(Graphics g, Rectangle bounds, string text, int rowNum, Brush foreBrush)
		{
			string[] ids = text.Split(',');
			for (int i = 0; i < ids.Length; i++)
			{
				Bitmap bitmap = ids[i].Length > 0 ? (Bitmap)bitmaps[int.Parse(ids[i])] : null;
				if (bitmap != null)
					g.DrawImage(bitmap, IconBounds(bounds, i));
			}
		}

		protected override void CellClicked(Rectangle bounds, string text, int rowNum, Point point)
		{
			string[] ids = text.Split(',');
			for (int i = 0; i < ids.Length; i++)
			{
				if (ids[i].Length > 0 && IconBounds(bounds, i).Contains(point) && CellEdited != null)
					CellEdited(this, new CellEditedEventArgs(int.Parse(ids[i]), rowNum));
			}
		}
	}

	/// <summary>
	/// Paints a row's Details, "outline level,expanded,summary,label", as the label indented by
	/// its level, with the expand or contract image on summary rows; a click on that image
	/// raises ImageClicked.
	/// </summary>
	public class ImageColumnStyle : ImageColumnBase
	{
		private const int Indent = 12;
		public event ImageClickedHandler ImageClicked;
		private string selectedImageName;
		private string normalImageName;
		private string disabledImageName;
		private string hoverImageName;
		private Hashtable images = new Hashtable();

		// Shown on a collapsed summary row; SelectedImageName when that row is the current one.
		public string NormalImageName
		{
			get { return normalImageName; }
			set { normalImageName = value; }
		}

		public string SelectedImageName
		{
			get { return selectedImageName; }
			set { selectedImageName = value; }
		}

		// Shown on an expanded summary row; HoverImageName when that row is the current one.
		public string DisabledImageName
		{
			get { return disabledImageName; }
			set { disabledImageName = value; }
		}

		public string HoverImageName
		{
			get { return hoverImageName; }
			set { hoverImageName = value; }
		}

		private Bitmap GetImage(string name)
		{
			Bitmap image = (Bitmap)images[name];
			if (image == null)
			{
				Stream stream = GetType().Assembly.GetManifestResourceStream(name);
				using (Bitmap loaded = new Bitmap(stream))
					image = new Bitmap(loaded);
				stream.Close();
				images[name] = image;
			}
			return image;
		}

		private static Rectangle ExpanderBounds(Rectangle cell, string[] details)
		{
			return ImageBounds(cell, cell.X + 2 + int.Parse(details[0]) * Indent);
		}

		protected override void PaintCell(Graphics g, Rectangle bounds, string text, int rowNum, Brush foreBrush)
		{
			string[] details = text.Split(new char[] { ',' }, 4);
			Rectangle expander = ExpanderBounds(bounds, details);
			if (bool.Parse(details[2]))
			{
				bool current = DataGridTableStyle.DataGrid.CurrentRowIndex == rowNum;
				string name;
				if (bool.Parse(details[1]))
					name = current ? hoverImageName : disabledImageName;
				else
					name = current ? selectedImageName : normalImageName;
				g.DrawImage(GetImage(name), expander);
			}
			Font font = DataGridTableStyle.DataGrid.Font;
			g.DrawString(details[3], font, foreBrush, expander.Right + 2, bounds.Y + (bounds.Height - font.Height) / 2);
		}

		protected override void CellClicked(Rectangle bounds, string text, int rowNum, Point point)
		{
			string[] details = text.Split(new char[] { ',' }, 4);
			if (bool.Parse(details[2]) && ExpanderBounds(bounds, details).Contains(point) && ImageClicked != null)
				ImageClicked(this, new ImageClickedEventArgs(rowNum, DataGridTableStyle.GridColumnStyles.IndexOf(this)));
		}
	}
}
