namespace OBVATO.Core.Licensing.DataObjects
{
    /// <summary>
    /// Kind of a template library offered by the licensing server; sent to it as an int.
    /// </summary>
    public enum TemplateLibraryType
    {
        DocTemplate,
        ActivityTemplate,
        ReportTemplate,
        ActivityRecording,
    }
}
