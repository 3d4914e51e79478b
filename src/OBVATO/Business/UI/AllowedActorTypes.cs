/*
 * Members take implicit values 0, 1 and 2 under the Flags attribute.
 */
using System;

namespace OBVATO.Business.UI
{
    [Flags]
    public enum AllowedActorTypes
    {
        PhysicalActors,
        MoralActors,
        All
    }
}
