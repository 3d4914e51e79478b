/*
 * Reorders the ranked objects of a collection: one step up or down, to the top or bottom, or from
 * one index to another.
 */
namespace OBVATO.Core.DataObjects
{
    public interface IRankableBusinessObjectCollection
    {
        void MoveUp(IRankableObject businessObject);
        void MoveDown(IRankableObject businessObject);
        void MoveTop(IRankableObject businessObject);
        void MoveBottom(IRankableObject businessObject);
        void Move(IRankableObject businessObject, int oldIndex, int newIndex);
    }
}
