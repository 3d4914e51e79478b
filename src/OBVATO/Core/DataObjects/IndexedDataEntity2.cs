/*
 * A second set of indexed entities, which holds only Matter.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedDataEntity2
    {
        Matter
    }
}
