/*
 * Columns of the index of a matter's custom data: key, section, label and value.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedMatterCustomDataAttributes
    {
        MatterId,
        MetadataId,
        DefMetadataId,
        CustomKey,
        Section,
        Label,
        CustomValue
    }
}
