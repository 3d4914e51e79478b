/*
 * A field with a code, a description, read-only group data, and a value held both as a string and
 * as an object.
 */
namespace OBVATO.Core.Types
{
    /// <summary>
    /// Fusion field interface
    /// </summary>
    public interface IField
    {
        string Code { get; set; }
        string Description { get; set; }
        string GroupDescription { get; }
        long GroupValue { get; }
        string GroupCode { get; }
        string Value { get; set; }
        object ObjectValue { get; set; }
    }
}
