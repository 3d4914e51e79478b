using System.Collections.Generic;

namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// A sheet to export: its name, its columns and the items that make its rows.
    /// </summary>
    public class ExcelDataTable<T>
    {
        public ExcelDataTable(string name, ExcelDataColumns<T> columns, IEnumerable<T> rows)
        {
            Name = name;
            Columns = columns;
            Rows = rows;
        }

        public string Name { get; private set; }

        public ExcelDataColumns<T> Columns { get; private set; }

        public IEnumerable<T> Rows { get; private set; }
    }
}
