using System;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Where a matter search looks for its words besides the matter itself (flags, combined by
    /// DAMatterSearchReport): the notes of the matter and of its activities, the references of its
    /// intervenors and of their relations, and the custom metadata of the matter.
    /// </summary>
    [Flags]
    public enum SearchType
    {
        MatterNote = 1,
        ActivityNote = 2,
        IntervenorReference = 4,
        IntervenorRelationReference = 8,
        CustomMetadata = 16
    }
}
