namespace OBVATO.Classes
{
    /// <summary>
    /// The kinds of data that the web API keeps typed by an integer data_type, e.g. the data type of
    /// an Excel template (ExcelTemplateViewModel.DataType, cast to int).
    /// </summary>
    public enum DataType
    {
        ExcelTemplate = 1,
    }
}
