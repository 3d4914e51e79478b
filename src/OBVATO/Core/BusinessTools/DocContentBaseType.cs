namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The base types of document contents that the Office add-ins list (DocContentListForm
    /// ContentTypeIds): templates and text blocks, with the values of the document generator's
    /// ContentType (Template 4, Text 1).
    /// </summary>
    public enum DocContentBaseType
    {
        Bloc = 1,
        Template = 4
    }
}
