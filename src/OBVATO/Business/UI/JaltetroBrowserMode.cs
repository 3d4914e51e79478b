/*
 * Lists browser modes by reference count and type, plus AUTO.
 */
namespace OBVATO.Business.UI
{
    public enum JaltetroBrowserMode
    {
        SingleRef,
        MultipleRefSameTypes,
        MultipleRefDifferentTypes,
        AllRef,
        AUTO
    }
}
