/*
 * Filter entity kinds; the only member, AssigneeActor, has value 0.
 */
namespace OBVATO.Core.DataObjects;

public enum FiltersEntity
{
    AssigneeActor
}
