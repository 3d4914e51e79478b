using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System ids of the entries that the modules create in the system string lists. The trust
    /// accounting module's entry is the description of the e-mail notification activity
    /// definition, which BTActivityDefinition.CreateSystemActivityDefinition reads by the
    /// definition's own system id.
    /// </summary>
    public static class ModuleSystemIds
    {
        public const int TrustAccounting = ActivityDefSystemId.EmailNotification;
    }
}
