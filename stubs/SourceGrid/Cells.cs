// Stand-in for the SourceGrid grid library (DevAge): cells, their views, editors and
// controllers, the row selection, and DevAge's alignment and value conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace DevAge.Drawing
{
    public enum ContentAlignment { MiddleLeft, MiddleCenter }
}

namespace DevAge.ComponentModel.Validator
{
    /// <summary>
    /// Converts a value to ValueType: empty text is null where AllowNull, a value that
    /// doesn't convert leaves the previous value.
    /// </summary>
    public class ValidatorTypeConverter
    {
        public Type ValueType { get; private set; }
        public bool AllowNull { get; set; }
        public object DefaultValue { get; set; }

        public ValidatorTypeConverter(Type type)
        {
            ValueType = type;
        }

        public virtual object ObjectToValue(object value, object previous)
        {
            if (value == null) return null;
            if (ValueType.IsInstanceOfType(value) && ValueType != typeof(string)) return value;
            string s = Convert.ToString(value, CultureInfo.CurrentCulture);
            if (ValueType == typeof(string)) return s;
            if (s.Trim().Length == 0) return AllowNull ? null : previous;
            try
            {
                return Convert.ChangeType(s, ValueType, CultureInfo.CurrentCulture);
            }
            catch (Exception e)
            {
                if (e is FormatException || e is InvalidCastException || e is OverflowException) return previous;
                throw;
            }
        }
    }
}

namespace SourceGrid.Cells.Views
{
    public class Cell
    {
        internal static readonly Cell Default = new Cell();

        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public DevAge.Drawing.ContentAlignment TextAlignment { get; set; }

        public Cell()
        {
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
        }
    }
}

namespace SourceGrid.Cells.Controllers
{
    public class ControllerBase
    {
        public virtual void OnMouseDown(CellContext sender, MouseEventArgs e) { }
        public virtual void OnValueChanged(CellContext sender, EventArgs e) { }
        public virtual void OnEditStarting(CellContext sender, CancelEventArgs e) { }
    }
}

namespace SourceGrid.Cells.Editors
{
    public class EditorBase : DevAge.ComponentModel.Validator.ValidatorTypeConverter
    {
        public EditableMode EditableMode { get; set; }
        public bool EnableEdit { get; set; }

        public EditorBase(Type type)
            : base(type)
        {
            EnableEdit = true;
        }

        // The control that edits over the cell: text.
        internal virtual Control CreateControl(object value)
        {
            return new System.Windows.Forms.TextBox() { Text = Convert.ToString(value, CultureInfo.CurrentCulture) };
        }

        internal virtual object ControlValue(Control control)
        {
            return control.Text;
        }
    }

    public static class Factory
    {
        /// <summary>
        /// In this stub every type gets the same text-box editor, whereas SourceGrid's factory
        /// picks an editor that suits the value type.
        /// </summary>
        public static EditorBase Create(Type type)
        {
            return new EditorBase(type);
        }
    }

    /// <summary>
    /// Edits with a drop-down list of the values; exclusive takes no other value.
    /// </summary>
    public class ComboBox : EditorBase
    {
        object[] Values;
        bool Exclusive;

        public ComboBox(Type type, ICollection values, bool exclusive)
            : base(type)
        {
            Values = values.Cast<object>().ToArray();
            Exclusive = exclusive;
        }

        public override object ObjectToValue(object value, object previous)
        {
            object v = base.ObjectToValue(value, previous);
            if (v != null && Exclusive && Array.IndexOf(Values, v) < 0) return previous;
            return v;
        }

        internal override Control CreateControl(object value)
        {
            System.Windows.Forms.ComboBox c = new System.Windows.Forms.ComboBox();
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            c.Items.AddRange(Values);
            c.SelectedItem = value;
            return c;
        }

        internal override object ControlValue(Control control)
        {
            return ((System.Windows.Forms.ComboBox)control).SelectedItem;
        }
    }
}

namespace SourceGrid.Cells
{
    public class Cell
    {
        internal Grid Grid;
        object TheValue;
        List<Controllers.ControllerBase> Controllers = new List<Controllers.ControllerBase>();

        public Editors.EditorBase Editor { get; set; }
        public Views.Cell View { get; set; }
        public int ColumnSpan { get; set; }

        public Cell(object value, Editors.EditorBase editor)
        {
            Editor = editor;
            TheValue = value;
            ColumnSpan = 1;
        }

        // A value set passes the editor's conversion, then tells the controllers if it changed.
        public object Value
        {
            get { return TheValue; }
            set
            {
                object v = Editor == null ? value : Editor.ObjectToValue(value, TheValue);
                if (Equals(v, TheValue)) return;
                TheValue = v;
                if (Grid == null) return;
                Grid.Invalidate();
                CellContext context = Grid.ContextOf(this);
                foreach (Controllers.ControllerBase c in Controllers.ToArray()) c.OnValueChanged(context, EventArgs.Empty);
            }
        }

        internal string DisplayText { get { return Convert.ToString(TheValue, CultureInfo.CurrentCulture); } }

        public void AddController(Controllers.ControllerBase controller)
        {
            Controllers.Add(controller);
        }

        internal void RaiseMouseDown(CellContext context, MouseEventArgs e)
        {
            foreach (Controllers.ControllerBase c in Controllers.ToArray()) c.OnMouseDown(context, e);
        }

        internal void RaiseEditStarting(CellContext context, CancelEventArgs e)
        {
            foreach (Controllers.ControllerBase c in Controllers.ToArray()) c.OnEditStarting(context, e);
        }
    }

    public class ColumnHeader : Cell
    {
        public IComparer SortComparer { get; set; }
        public bool AutomaticSortEnabled { get; set; }

        public ColumnHeader(string caption)
            : base(caption, null)
        {
            AutomaticSortEnabled = true;
        }

        /// <summary>
        /// Orders the rows below the fixed rows by this header's column.
        /// </summary>
        public void Sort(bool ascending)
        {
            if (Grid != null) Grid.SortRows(Grid.PositionOf(this).Column, ascending, SortComparer);
        }
    }
}

namespace SourceGrid.Selection
{
    using SourceGrid.Cells;

    /// <summary>
    /// Whole rows selected, followed through sorting and removal.
    /// </summary>
    public class RowSelection
    {
        Grid TheGrid;
        internal List<Cell[]> SelectedRows = new List<Cell[]>();

        public bool EnableMultiSelection { get; set; }

        public RowSelection(Grid g)
        {
            TheGrid = g;
            EnableMultiSelection = true;
        }

        /// <summary>
        /// The mantainFocus argument is ignored in this stub, which just clears all selected rows;
        /// in SourceGrid, true keeps the focused cell while the selection is reset.
        /// </summary>
        public void ResetSelection(bool mantainFocus)
        {
            SelectedRows.Clear();
            TheGrid.Invalidate();
        }

        public void SelectRow(int row, bool select)
        {
            if (row < TheGrid.FixedRows || row >= TheGrid.RowsCount) return;
            Cell[] cells = TheGrid.RowCells[row];
            SelectedRows.Remove(cells);
            if (select)
            {
                if (!EnableMultiSelection) SelectedRows.Clear();
                SelectedRows.Add(cells);
            }
            TheGrid.Invalidate();
        }

        public void SelectCell(Position position, bool select)
        {
            SelectRow(position.Row, select);
        }

        public RangeRegion GetSelectionRegion()
        {
            return new RangeRegion(SelectedRows.Select(r => TheGrid.RowCells.IndexOf(r)).Where(i => i >= 0).OrderBy(i => i).ToArray());
        }
    }
}
