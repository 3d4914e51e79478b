/*
 * Parent-id and selectable attributes of tree objects, and the contract of an object in a tree:
 * its parent, its children, whether it can be selected, and its text and path.
 */
using System.Collections;

namespace OBVATO.Core.DataObjects
{
    public enum HierarchicalAttributes
    {
        ParentId,
        IsSelectable,
    }

    public interface IHierarchicalBusinessObject : IBusinessObject
    {
        IHierarchicalBusinessObject Parent { get; set; }
        IList Children { get; }
        bool IsSelectable { get; set; }
        string StringValue { get; }
        string PathValue { get; }
    }
}
