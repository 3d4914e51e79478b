namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System ids of the matter types (items of ClassificationSystemIds.MatterTypes) that the
    /// recorded-activity reports leave out or select: matters on which time is recorded but not
    /// billed. No file gives their ids; they take the ids that follow MatterTypeSystemIds.
    /// </summary>
    public enum SystemDefinitionMatterType
    {
        /// <summary>Dossier non facturable.</summary>
        NonFacturable = MatterTypeSystemIds.Organization + 1,

        /// <summary>Dossier de réécriture non facturable.</summary>
        RewriteNonFacturable,

        /// <summary>Dossier de formation.</summary>
        Training,
    }
}
