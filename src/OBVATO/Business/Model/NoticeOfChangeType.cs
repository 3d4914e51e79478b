/*
 * Lists two notice kinds with fixed values 1 and 2, each with a localized description.
 */
using OBVATO.Utilities;
using OBVATO.RENBEDOR;

namespace OBVATO.Business.Model
{
    public enum NoticeOfChangeType
    {
        [LocalizableDescription("NOC", typeof(RENBEDORStrings))]
        NoticeOfChange = 1,

        [LocalizableDescription("InitialReturn", typeof(RENBEDORStrings))]
        InitialReturn = 2
    }
}
