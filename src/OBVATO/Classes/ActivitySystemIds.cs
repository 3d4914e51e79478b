namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the system activity definitions, as an enum (cast to int by the callers); the same
    /// ids as ActivityDefSystemId.
    /// </summary>
    public enum ActivitySystemIds
    {
        /// <summary>"Notification par courriel" / "Email Notification".</summary>
        NotifByEmail = ActivityDefSystemId.EmailNotification,
    }
}
