/*
 * An object that holds links to classification items.
 */
namespace OBVATO.Core.DataObjects
{
    public interface IClassificableObject
    {
        ClassificationItemLinkCollection Classifications { get; }
    }
}
