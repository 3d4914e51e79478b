using System.Data;

namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// Writes the tables of a data set to a file, one formatting entry a column.
    /// </summary>
    public interface IFileCreator
    {
        string DateFormat { get; set; }

        string TimeFormat { get; set; }

        void ExportDataSet(DataSet ds, CellFormatting[] formatting, string destination);
    }
}
