/*
 * An object that holds a collection of guides (see Guide).
 */
namespace OBVATO.Core.DataObjects
{
    public interface IGuidesObject
    {
        GuideCollection Guides { get; }
    }
}
