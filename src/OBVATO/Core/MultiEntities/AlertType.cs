namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The kinds of alert (the stored Type of an alert).
    /// </summary>
    public enum AlertType
    {
        GEDSpaceAlert = 0,
    }
}
