using System.Collections.Generic;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// One record of a document repeater (IFieldRepeater.GetRepeaterData): the groups of fields
    /// that the record fills, each read from one object.
    /// </summary>
    public class FusionRepeaterData
    {
        public List<FusionRepeaterGroup> DataGroups { get; set; }
    }
}
