namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Matter statuses (items of ClassificationSystemIds.MatterStatus) named by their system id,
    /// beside those of MatterStatusSystemIds; new ones take the next free number.
    /// </summary>
    public enum MatterStatuses
    {
        /// <summary>
        /// The matter is with the clerk (greffier).
        /// </summary>
        AmC = MatterStatusSystemIds.Declined + 1,
    }
}
