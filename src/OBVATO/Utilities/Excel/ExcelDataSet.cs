using System;
using System.Collections.Generic;
using System.Data;

namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// Builds the data sets that the file creators export: one table of the given name whose
    /// columns are those of the ExcelDataColumns, and one row an item.
    /// </summary>
    public class ExcelDataSet : DataSet
    {
        public static ExcelDataSet CreateDataSet<T>(ExcelDataColumns<T> columns, IEnumerable<T> items, string tableName)
        {
            ExcelDataSet dataSet = new ExcelDataSet();
            DataTable table = dataSet.Tables.Add(tableName);
            foreach (ExcelDataColumn<T> column in columns)
            {
                table.Columns.Add(new DataColumn(column.BdColumn.ColumnName, column.BdColumn.DataType) { Caption = column.BdColumn.Caption });
            }
            AddRows(dataSet, columns, items, tableName);
            return dataSet;
        }

        /// <summary>
        /// Appends one row an item to the table of that name.
        /// </summary>
        public static void AddRows<T>(DataSet dataSet, ExcelDataColumns<T> columns, IEnumerable<T> items, string tableName)
        {
            DataTable table = dataSet.Tables[tableName];
            table.BeginLoadData();
            foreach (T item in items)
            {
                object[] values = new object[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    values[i] = columns[i].GetValue(item) ?? DBNull.Value;
                }
                table.Rows.Add(values);
            }
            table.EndLoadData();
        }
    }
}
