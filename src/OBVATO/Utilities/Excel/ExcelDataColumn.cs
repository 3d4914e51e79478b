using System;
using System.Data;
using System.Globalization;

namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// A spreadsheet column: its DataColumn (name, caption and type), its format and how its value
    /// is read from an item. With data conversion, values are converted to what the format is
    /// written as: text for Normal, a double for the others (dates as OLE Automation dates).
    /// Without it, values are kept as they are.
    /// </summary>
    public class ExcelDataColumn<T>
    {
        private readonly DataColumn m_BdColumn;
        private readonly CellFormatting m_Format;
        private readonly FuncExcelColumnValue<T> m_Value;
        private readonly bool m_UseDataConversion;

        public ExcelDataColumn(string name, string caption, CellFormatting format, FuncExcelColumnValue<T> value, bool useDataConversion)
        {
            Type dataType = !useDataConversion ? typeof(object) : format == CellFormatting.Normal ? typeof(string) : typeof(double);
            m_BdColumn = new DataColumn(name, dataType) { Caption = caption };
            m_Format = format;
            m_Value = value;
            m_UseDataConversion = useDataConversion;
        }

        public DataColumn BdColumn
        {
            get { return m_BdColumn; }
        }

        public CellFormatting Format
        {
            get { return m_Format; }
        }

        /// <summary>
        /// The other names the report builders read the column's format under.
        /// </summary>
        public CellFormatting Formatting
        {
            get { return m_Format; }
        }

        public CellFormatting FormattingId
        {
            get { return m_Format; }
        }

        public CellFormatting Style
        {
            get { return m_Format; }
        }

        public CellFormatting DefaultCellFormatting
        {
            get { return m_Format; }
        }

        /// <summary>
        /// Null when the item has no value, or, with data conversion, when a text can't be read as
        /// the number the format asks for.
        /// </summary>
        public object GetValue(T item)
        {
            object value = m_Value.GetValue(item);
            if (!m_UseDataConversion || value == null || value is DBNull)
            {
                return value;
            }
            if (m_Format == CellFormatting.Normal)
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToOADate();
            }
            if (value is string)
            {
                double number;
                if (double.TryParse((string)value, NumberStyles.Any, CultureInfo.CurrentCulture, out number)
                    || double.TryParse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }
                return null;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
