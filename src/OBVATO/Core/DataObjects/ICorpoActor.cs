/*
 * Obsolete contract, replaced by CorpoActor, for an actor's link to a corporation: its category,
 * its position, the corporation, and the start and end dates.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.Common;

namespace OBVATO.Core.DataObjects
{
    [Obsolete("Use CorpoActor instead.")]
    public interface ICorpoActor
    {
        int Id { get; set; }

        Actor Actor { get; set; }

        CorpoActorCategories Category { get; set; }

        IEnumerable<System.Enum> CategoryList { get; }

        OBVATO.Core.Corporate.DataObjects.CorporationInfo Corporate { get; set; }

        LocalizableString Position { get; set; }

        int CorporateId { get; }

        DateTime? Start { get; set; }

        DateTime? End { get; set; }

        bool CanRemoveCorpoActor { get; }
    }
}
