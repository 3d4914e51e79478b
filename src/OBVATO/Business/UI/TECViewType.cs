/*
 * Names eight TEC views, each tagged through LocalizableDescription with a resource key and
 * strings class. Values are implicit, 0 to 7 in declaration order, so All is 0, the default; the
 * three Employee variants take their text from CoreStrings.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Business.UI
{
    [Flags]
    public enum TECViewType
    {
        [LocalizableDescription("TxtAll", typeof(OBVATO.Core.UI.UIStrings))] All,
        [LocalizableDescription("TxtMatter", typeof(OBVATO.Core.UI.UIStrings))] Matters,
        [LocalizableDescription("TxtClient", typeof(OBVATO.Core.UI.UIStrings))] Clients,
        [LocalizableDescription("MatterRoleMatterResponsible", typeof(OBVATO.Core.CoreStrings))] ERD,
        [LocalizableDescription("MatterRoleClientResponsible", typeof(OBVATO.Core.CoreStrings))] ERC,
        [LocalizableDescription("ViewTypeEmploye", typeof(OBVATO.Core.CoreStrings))] Employee,
        [LocalizableDescription("ViewTypeEmployeMatter", typeof(OBVATO.Core.CoreStrings))] EmployeeMatter,
        [LocalizableDescription("ViewTypeEmployeCode", typeof(OBVATO.Core.CoreStrings))] EmployeeCode
    }
}
