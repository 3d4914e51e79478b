namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Matter types (system ids of ClassificationSystemIds.MatterTypes items) that MatterTypeSystemIds
    /// does not hold; they take the ids that follow its last one.
    /// </summary>
    public enum MatterTypeSysId
    {
        /// <summary>
        /// A regulatory matter: it has no invoicing parameters of its own and may carry a
        /// pre-authorized payment (PPAInfo).
        /// </summary>
        Regulatory = MatterTypeSystemIds.TeamMatter + 1,
    }
}
