/*
 * Names six account aging views; each member is tagged through LocalizableDescription with a
 * resource key and the strings class holding its display text. Members take implicit values 0 to 5
 * in declaration order.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Business.UI
{
    [Flags]
    public enum AccountAgingViewType
    {
        [LocalizableDescription("TxtMatter", typeof(OBVATO.Core.UI.UIStrings))] Matters,
        [LocalizableDescription("TxtClient", typeof(OBVATO.Core.UI.UIStrings))] Clients,
        [LocalizableDescription("TxtSupplier", typeof(OBVATO.Core.UI.UIStrings))] Suppliers,
        [LocalizableDescription("MatterRoleMatterResponsible", typeof(OBVATO.Core.CoreStrings))] ERD,
        [LocalizableDescription("MatterRoleClientResponsible", typeof(OBVATO.Core.CoreStrings))] ERC,
        [LocalizableDescription("MatterRoleSupplierResponsible", typeof(OBVATO.Core.CoreStrings))] ERS
    }
}
