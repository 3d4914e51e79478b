/*
 * Names seven actor-related views, each tagged through LocalizableDescription with a resource key
 * from CoreStrings or UIStrings. Values are implicit, 0 to 6 in declaration order, so Actors is
 * the default value.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Business.UI
{
    [Flags]
    public enum ActorViewType
    {
        [LocalizableDescription("ActorObject", typeof(OBVATO.Core.CoreStrings))] Actors,
        [LocalizableDescription("TxtMatterActorView", typeof(OBVATO.Core.UI.UIStrings))] MatterActors,
        [LocalizableDescription("CorpoGenericInfoSingular", typeof(OBVATO.Core.UI.UIStrings))] CorporationInfos,
        [LocalizableDescription("Employee", typeof(OBVATO.Core.UI.UIStrings))] Employees,
        [LocalizableDescription("InfoBureauObject", typeof(OBVATO.Core.CoreStrings))] InfoBureaux,
        [LocalizableDescription("ClientObject", typeof(OBVATO.Core.CoreStrings))] Clients,
        [LocalizableDescription("SupplierObject", typeof(OBVATO.Core.CoreStrings))] Suppliers
    }
}
