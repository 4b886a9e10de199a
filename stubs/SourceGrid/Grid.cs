// Stand-in for the SourceGrid grid library (DevAge), which NuGet does not serve here.
// Written from what the Sequencer calls: a grid that draws, selects rows, edits, sorts
// and tells the cells' controllers what happened. Nothing beyond that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SourceGrid.Cells;

namespace SourceGrid
{
    public enum CellOptimizeMode { ForRows }
    public enum GridSelectionMode { Row }
    public enum AutoSizeMode { None }
    [Flags]
    public enum EditableMode { None = 0, Any = 1 }

    public struct Position
    {
        public int Row;
        public int Column;
        public Position(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }

    public struct Range
    {
        public Position Start;
        public Range(Position start)
        {
            Start = start;
        }
    }

    public struct CellContext
    {
        public Position Position;
        public CellContext(Position position)
        {
            Position = position;
        }
        public Range CellRange { get { return new Range(Position); } }
    }

    public class RangeRegion
    {
        int[] Rows;
        public RangeRegion(int[] rows)
        {
            Rows = rows;
        }
        public int[] GetRowsIndex()
        {
            return Rows;
        }
    }

    public class ColumnInfo
    {
        Grid TheGrid;
        int width = 80;
        bool visible = true;
        public ColumnInfo(Grid g)
        {
            TheGrid = g;
        }
        public AutoSizeMode AutoSizeMode { get; set; }
        public int Width { get { return width; } set { width = value; TheGrid.LayoutCells(); } }
        public bool Visible { get { return visible; } set { visible = value; TheGrid.LayoutCells(); } }
    }

    public class ColumnInfoCollection
    {
        internal List<ColumnInfo> List = new List<ColumnInfo>();
        public ColumnInfo this[int c] { get { return List[c]; } }
        public int Count { get { return List.Count; } }
    }

    public class RowInfoCollection
    {
        Grid TheGrid;
        public RowInfoCollection(Grid g)
        {
            TheGrid = g;
        }
        public int Count { get { return TheGrid.RowsCount; } }
        public void Remove(int row)
        {
            TheGrid.EndEdit(false);
            TheGrid.RowCells.RemoveAt(row);
            TheGrid.LayoutCells();
        }
        /// <summary>
        /// This does nothing in this stub, unlike SourceGrid, which holds back row layout until
        /// ResumeLayout; here only ResumeLayout acts, by laying the cells out again.
        /// </summary>
        public void SuspendLayout() { }
        public void ResumeLayout()
        {
            TheGrid.LayoutCells();
        }
    }

    public class Grid : UserControl
    {
        const int RowHeight = 20;
        internal List<Cell[]> RowCells = new List<Cell[]>();
        Cell EditingCell;
        Control EditingControl;

        public Grid()
        {
            AutoScroll = true;
            DoubleBuffered = true;
            Columns = new ColumnInfoCollection();
            Rows = new RowInfoCollection(this);
            Selection = new SourceGrid.Selection.RowSelection(this);
        }

        public bool EnableSort { get; set; }
        public CellOptimizeMode OptimizeMode { get; set; }
        public GridSelectionMode SelectionMode { get; set; }
        public string ToolTipText { get; set; }
        public int FixedRows { get; set; }
        public int FixedColumns { get; set; }
        public ColumnInfoCollection Columns { get; private set; }
        public RowInfoCollection Rows { get; private set; }
        public SourceGrid.Selection.RowSelection Selection { get; private set; }

        public int ColumnsCount { get { return Columns.Count; } }

        public int RowsCount
        {
            get { return RowCells.Count; }
            set
            {
                EndEdit(false);
                while (RowCells.Count < value) RowCells.Add(new Cell[ColumnsCount]);
                if (RowCells.Count > value) RowCells.RemoveRange(value, RowCells.Count - value);
                LayoutCells();
            }
        }

        public void Redim(int rows, int cols)
        {
            while (Columns.List.Count < cols) Columns.List.Add(new ColumnInfo(this));
            if (Columns.List.Count > cols) Columns.List.RemoveRange(cols, Columns.List.Count - cols);
            for (int r = 0; r < RowCells.Count; r++)
            {
                Cell[] row = RowCells[r];
                Array.Resize(ref row, cols);
                RowCells[r] = row;
            }
            RowsCount = rows;
        }

        public Cell this[int row, int col]
        {
            get { return RowCells[row][col]; }
            set { SetCell(row, col, value); }
        }

        public void SetCell(int row, int col, Cell cell)
        {
            RowCells[row][col] = cell;
            if (cell != null) cell.Grid = this;
            Invalidate();
        }

        internal Position PositionOf(Cell cell)
        {
            for (int r = 0; r < RowCells.Count; r++)
            {
                int c = Array.IndexOf(RowCells[r], cell);
                if (c >= 0) return new Position(r, c);
            }
            return new Position(-1, -1);
        }

        internal CellContext ContextOf(Cell cell)
        {
            return new CellContext(PositionOf(cell));
        }

        internal void LayoutCells()
        {
            AutoScrollMinSize = new Size(ColumnLeft(ColumnsCount), RowsCount * RowHeight);
            Invalidate();
        }

        // Sorts the rows below the fixed rows by one column, keeping equal rows in order.
        internal void SortRows(int col, bool ascending, IComparer comparer)
        {
            EndEdit(true);
            IComparer<Cell> cmp = Comparer<Cell>.Create((x, y) => comparer != null ? comparer.Compare(x, y)
                : Comparer.Default.Compare(x == null ? null : x.Value, y == null ? null : y.Value));
            IEnumerable<Cell[]> body = RowCells.Skip(FixedRows);
            List<Cell[]> sorted = (ascending ? body.OrderBy(r => r[col], cmp) : body.OrderByDescending(r => r[col], cmp)).ToList();
            RowCells.RemoveRange(FixedRows, sorted.Count);
            RowCells.AddRange(sorted);
            Invalidate();
        }

        int ColumnLeft(int col)
        {
            int x = 0;
            for (int c = 0; c < col && c < ColumnsCount; c++)
                if (Columns[c].Visible) x += Columns[c].Width;
            return x;
        }

        Rectangle CellBounds(int row, int col)
        {
            Cell cell = RowCells[row][col];
            int span = cell == null ? 1 : Math.Max(1, cell.ColumnSpan);
            int x = ColumnLeft(col);
            return new Rectangle(x + AutoScrollPosition.X, row * RowHeight + AutoScrollPosition.Y,
                ColumnLeft(col + span) - x, RowHeight);
        }

        // The cell under a point, the start of a spanning cell for the columns it covers.
        bool HitTest(Point p, out Position pos)
        {
            pos = new Position((p.Y - AutoScrollPosition.Y) / RowHeight, -1);
            int x = p.X - AutoScrollPosition.X;
            for (int c = 0; c < ColumnsCount; c++)
            {
                if (!Columns[c].Visible) continue;
                if (x >= 0 && x < Columns[c].Width) { pos.Column = c; break; }
                x -= Columns[c].Width;
            }
            if (pos.Row < 0 || pos.Row >= RowsCount || pos.Column < 0) return false;
            while (pos.Column > 0 && RowCells[pos.Row][pos.Column] == null) pos.Column--;
            return RowCells[pos.Row][pos.Column] != null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            List<Cell[]> selected = Selection.SelectedRows;
            for (int r = 0; r < RowsCount; r++)
            {
                for (int c = 0; c < ColumnsCount; c++)
                {
                    Cell cell = RowCells[r][c];
                    Rectangle rc = CellBounds(r, c);
                    if (cell == null || !Columns[c].Visible || rc.Width <= 0) continue;
                    SourceGrid.Cells.Views.Cell view = cell.View ?? SourceGrid.Cells.Views.Cell.Default;
                    Color back = selected.Contains(RowCells[r]) ? SystemColors.Highlight : view.BackColor;
                    Color fore = selected.Contains(RowCells[r]) ? SystemColors.HighlightText : view.ForeColor;
                    using (Brush b = new SolidBrush(back)) e.Graphics.FillRectangle(b, rc);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
                    TextFormatFlags align = view.TextAlignment == DevAge.Drawing.ContentAlignment.MiddleCenter
                        ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
                    TextRenderer.DrawText(e.Graphics, cell.DisplayText, Font, rc, fore,
                        align | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            Position pos;
            if (!HitTest(e.Location, out pos)) return;
            Cell cell = RowCells[pos.Row][pos.Column];
            cell.RaiseMouseDown(new CellContext(pos), e);
            if (e.Button != MouseButtons.Left) return;
            if (pos.Row < FixedRows)
            {
                SourceGrid.Cells.ColumnHeader header = cell as SourceGrid.Cells.ColumnHeader;
                // A left click on a header always sorts ascending in this stub, while SourceGrid
                // switches between ascending and descending on repeated clicks of the same header.
                if (header != null && header.AutomaticSortEnabled && EnableSort) header.Sort(true);
                return;
            }
            Selection.ResetSelection(true);
            Selection.SelectRow(pos.Row, true);
            StartEdit(pos, cell);
        }

        void StartEdit(Position pos, Cell cell)
        {
            EndEdit(true);
            if (cell.Editor == null || !cell.Editor.EnableEdit || (cell.Editor.EditableMode & EditableMode.Any) == 0) return;
            CancelEventArgs cancel = new CancelEventArgs();
            cell.RaiseEditStarting(new CellContext(pos), cancel);
            if (cancel.Cancel) return;
            EditingCell = cell;
            EditingControl = cell.Editor.CreateControl(cell.Value);
            EditingControl.Bounds = CellBounds(pos.Row, pos.Column);
            EditingControl.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) EndEdit(true);
                else if (e.KeyCode == Keys.Escape) EndEdit(false);
            };
            EditingControl.Leave += (s, e) => EndEdit(true);
            System.Windows.Forms.ComboBox combo = EditingControl as System.Windows.Forms.ComboBox;
            if (combo != null) combo.SelectionChangeCommitted += (s, e) => EndEdit(true);
            Controls.Add(EditingControl);
            EditingControl.Focus();
        }

        internal void EndEdit(bool store)
        {
            Cell cell = EditingCell;
            Control control = EditingControl;
            if (cell == null) return;
            EditingCell = null;
            EditingControl = null;
            Controls.Remove(control);
            if (store) cell.Value = cell.Editor.ControlValue(control);
        }
    }
}
