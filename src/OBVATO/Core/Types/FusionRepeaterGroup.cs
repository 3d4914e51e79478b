namespace OBVATO.Core.Types
{
    /// <summary>
    /// A group of fields of a repeater record: the field group codes (prefixes) filled from the
    /// object ObjectClassId/ObjectId, and, for rows kept in the object's metadata (custom tables),
    /// the indexes of those rows.
    /// </summary>
    public class FusionRepeaterGroup
    {
        public string[] GroupCode { get; set; }

        public int ObjectClassId { get; set; }

        public int ObjectId { get; set; }

        public int[] MetaDataIndexes { get; set; }
    }
}
