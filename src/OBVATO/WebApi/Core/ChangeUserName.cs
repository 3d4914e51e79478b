/*
 * Holds a user-name change request; IsValid requires EntityKey, CurrentUserName and NewUserName to
 * be non-blank, while AskedBy and the two mode flags are never checked.
 */
namespace OBVATO.WebAPI.Core
{
    public class ChangeUserName
    {
        public string EntityKey { get; set; }
        public string CurrentUserName { get; set; }
        public string NewUserName { get; set; }
        public bool ChangeInCurrentEntityOnly { get; set; }
        public string AskedBy { get; set; }
        public bool SingleStepMode { get; set; }

        public bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(this.EntityKey))
                return false;

            if (string.IsNullOrWhiteSpace(this.CurrentUserName))
                return false;

            if (string.IsNullOrWhiteSpace(this.NewUserName))
                return false;

            return true;
        }
    }
}
