using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The spreadsheet side of the export: opens the workbook (the existing file or a new one) and
	/// the sheet, writes the rows and fits the columns.
	/// </summary>
	public partial class ExportToExcel
	{
		/// <summary>
		/// Starts the spreadsheet program and takes the workbook and the sheet to fill: the sheet
		/// named SheetName (added when the workbook has none of that name), else the first one.
		/// </summary>
		private bool CreateExcelRef()
		{
			_excelApp = new Excel.Application();
			_books = _excelApp.Workbooks;
			if (!string.IsNullOrEmpty(ExistingFilePath) && System.IO.File.Exists(ExistingFilePath))
			{
				_book = _books.Open(ExistingFilePath);
			}
			else
			{
				_book = _books.Add();
			}
			_sheets = _book.Worksheets;

			if (_sheet == null && !string.IsNullOrEmpty(SheetName))
			{
				foreach (Excel._Worksheet sheet in _sheets)
				{
					if (sheet.Name == SheetName)
					{
						_sheet = sheet;
						break;
					}
				}
				if (_sheet == null)
				{
					_sheet = (Excel._Worksheet)_sheets.Add();
					_sheet.Name = SheetName;
				}
			}
			if (_sheet == null)
			{
				_sheet = (Excel._Worksheet)_sheets[1];
			}
			return _sheet != null;
		}

		/// <summary>
		/// Writes the values into the block of rows and columns that starts at the cell, row by row;
		/// the block becomes the current range (used for the header style).
		/// </summary>
		private void AddExcelRows(string startCell, int rows, int columns, object[] values)
		{
			var cells = new object[rows, columns];
			for (int i = 0; i < values.Length && i < rows * columns; i++)
			{
				cells[i / columns, i % columns] = values[i];
			}
			_range = ((Excel.Range)_sheet.get_Range(startCell))[rows, columns];
			_range.set_Value(_optionalValue, cells);
		}

		/// <summary>
		/// Fits the width of the columns of the block that starts at the cell to their content.
		/// </summary>
		private void AutoFitColumns(string startCell, int rows, int columns)
		{
			_range = ((Excel.Range)_sheet.get_Range(startCell))[rows, columns];
			_range.EntireColumn.AutoFit();
		}
	}
}
