/*
 * Enumerates actor menu choices, with All as the default zero value.
 */
namespace OBVATO.Business.UI
{
    public enum ActorMenuType
    {
        All,
        PhysicalActor,
        MoralActor,
        Lawyer,
        Group
    }
}
