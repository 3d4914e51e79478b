using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// The columns of a spreadsheet of items of type T, in sheet order.
    /// </summary>
    public class ExcelDataColumns<T> : List<ExcelDataColumn<T>>
    {
        private readonly bool m_UseDataConversion;

        public ExcelDataColumns(bool useDataConversion = true)
        {
            m_UseDataConversion = useDataConversion;
        }

        public bool UseDataConversion
        {
            get { return m_UseDataConversion; }
        }

        /// <summary>A column without a particular format (CellFormatting.Normal).</summary>
        public ExcelDataColumn<T> AddColumn(string caption, Func<T, object> value)
        {
            return AddColumn(caption, CellFormatting.Normal, value);
        }

        public ExcelDataColumn<T> AddColumn(string caption, CellFormatting format, Func<T, object> value)
        {
            return AddColumn(caption, format, new FuncExcelColumnValue<T>(value));
        }

        /// <summary>
        /// The caption names the column; a caption already used gets its position added, since a
        /// table's column names must differ.
        /// </summary>
        public ExcelDataColumn<T> AddColumn(string caption, CellFormatting format, FuncExcelColumnValue<T> value)
        {
            string name = caption;
            if (string.IsNullOrEmpty(name) || this.Any(x => string.Equals(x.BdColumn.ColumnName, name, StringComparison.OrdinalIgnoreCase)))
            {
                name = caption + " (" + (Count + 1) + ")";
            }
            ExcelDataColumn<T> column = new ExcelDataColumn<T>(name, caption, format, value, m_UseDataConversion);
            Add(column);
            return column;
        }
    }
}
