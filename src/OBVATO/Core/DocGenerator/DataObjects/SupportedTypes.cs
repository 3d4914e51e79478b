namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The kinds of data an Excel template (ExcelTemplate.DataType, stored as an int) is made for.
    /// None: a new template whose kind is not chosen yet.
    /// </summary>
    public enum SupportedTypes
    {
        None = 0,
    }
}
