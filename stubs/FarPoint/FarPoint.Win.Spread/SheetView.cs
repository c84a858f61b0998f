// Stand-in for the FarPoint Spread grid component: a sheet: cell values and styles by row and
// column, inserted rows, column widths and spanned (merged) cells.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FarPoint.Win.Spread
{
    /// <summary>
    /// SheetView holds a sheet's cells in a dictionary keyed by (row, column). It creates a Cell
    /// the first time the Cells indexer or SetValue reaches it, and creates column widths the same
    /// way through Columns. Rows.Add moves every cell and span that starts at or below the given
    /// row down by the count. FpSpread.SaveExcel reads AllCells, Spans and AllColumns when it
    /// writes the file.
    /// </summary>
    public enum CellHorizontalAlignment { General, Left, Center, Right }
    public enum CellVerticalAlignment { General, Top, Center, Bottom }

    public class StyleInfo
    {
        public Font Font { get; set; }
        public CellHorizontalAlignment HorizontalAlignment { get; set; }
        public CellVerticalAlignment VerticalAlignment { get; set; }
    }

    public class Cell
    {
        public object Value { get; set; }
        public IBorder Border { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }
    }

    public class Column
    {
        public float Width { get; set; } = 60;
    }

    /// <summary>A span: the cell at (Row, Column) covering RowCount rows and ColumnCount columns.</summary>
    public class CellRange
    {
        public CellRange(int row, int column, int rowCount, int columnCount)
        {
            Row = row; Column = column; RowCount = rowCount; ColumnCount = columnCount;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        public int RowCount { get; private set; }
        public int ColumnCount { get; private set; }
    }

    public class SheetView
    {
        private Dictionary<Tuple<int, int>, Cell> cells = new Dictionary<Tuple<int, int>, Cell>();
        private readonly Dictionary<int, Column> columns = new Dictionary<int, Column>();

        public SheetView() : this(null) { }

        public SheetView(string sheetName)
        {
            SheetName = sheetName;
            DefaultStyle = new StyleInfo();
            Spans = new List<CellRange>();
            Cells = new CellsIndexer(this);
            Columns = new ColumnsIndexer(this);
            Rows = new RowsCollection(this);
        }

        public string SheetName { get; set; }
        public StyleInfo DefaultStyle { get; private set; }
        public bool Protect { get; set; }
        public List<CellRange> Spans { get; private set; }
        public CellsIndexer Cells { get; private set; }
        public ColumnsIndexer Columns { get; private set; }
        public RowsCollection Rows { get; private set; }

        /// <summary>One past the last row holding a value.</summary>
        public int NonEmptyRowCount
        {
            get { return cells.Where(c => c.Value.Value != null).Select(c => c.Key.Item1 + 1).DefaultIfEmpty(0).Max(); }
        }

        public IEnumerable<KeyValuePair<Tuple<int, int>, Cell>> AllCells { get { return cells; } }

        public IEnumerable<KeyValuePair<int, Column>> AllColumns { get { return columns; } }

        public void SetValue(int row, int column, object value)
        {
            Cell(row, column).Value = value;
        }

        public object GetValue(int row, int column)
        {
            Cell c;
            return cells.TryGetValue(Tuple.Create(row, column), out c) ? c.Value : null;
        }

        /// <summary>Inserts count empty rows at row; the rows from there move down.</summary>
        public void AddRows(int row, int count)
        {
            cells = cells.ToDictionary(c => c.Key.Item1 >= row ? Tuple.Create(c.Key.Item1 + count, c.Key.Item2) : c.Key, c => c.Value);
            Spans = Spans.Select(s => s.Row >= row ? new CellRange(s.Row + count, s.Column, s.RowCount, s.ColumnCount) : s).ToList();
        }

        public void AddSpanCell(int row, int column, int rowCount, int columnCount)
        {
            Spans.Add(new CellRange(row, column, rowCount, columnCount));
        }

        internal Cell Cell(int row, int column)
        {
            Cell c;
            var key = Tuple.Create(row, column);
            if (!cells.TryGetValue(key, out c)) cells[key] = c = new Cell();
            return c;
        }

        internal Column Column(int column)
        {
            Column c;
            if (!columns.TryGetValue(column, out c)) columns[column] = c = new Column();
            return c;
        }

        public class CellsIndexer
        {
            private readonly SheetView sheet;
            internal CellsIndexer(SheetView sheet) { this.sheet = sheet; }
            public Cell this[int row, int column] { get { return sheet.Cell(row, column); } }
        }

        public class ColumnsIndexer
        {
            private readonly SheetView sheet;
            internal ColumnsIndexer(SheetView sheet) { this.sheet = sheet; }
            public Column this[int column] { get { return sheet.Column(column); } }
        }

        public class RowsCollection
        {
            private readonly SheetView sheet;
            internal RowsCollection(SheetView sheet) { this.sheet = sheet; }
            public void Add(int row, int count) { sheet.AddRows(row, count); }
        }
    }
}
