namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The levels at which a report can group matters (ReportParams.MatterTypesChoicesAllowed):
    /// a summary, by client, by matter. BaseReport allows the choices 0 to 3 by default; the
    /// numbers of these three are the order the reports name them in.
    /// </summary>
    public enum MatterType
    {
        Summary = 0,
        Client = 1,
        Matter = 2,
    }
}
