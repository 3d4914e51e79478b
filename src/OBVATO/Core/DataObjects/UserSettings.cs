using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A setting of a user (or of the system, under user id -1) kept under a key: its value is
    /// JSON text that the caller reads and writes (a UI settings list, saved filters...).
    /// </summary>
    public class UserSettings : BusinessObject
    {
        public UserSettings(Context context = null) : base(context)
        {
        }

        public UserSettings(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public UserSettings(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAUserSettings(Context.Storage);
        }

        public override string ToString()
        {
            return Key ?? string.Empty;
        }

        /// <summary>
        /// The login whose setting it is (-1 for a system setting, 0 for the template of new users).
        /// </summary>
        public int UserId
        {
            get { return Convert.ToInt32(Attributes[UserSettingsAttributes.UserId]); }
            set { SetAttribute(UserSettingsAttributes.UserId, value); }
        }

        public string Key
        {
            get { return Attributes[UserSettingsAttributes.Key] as string; }
            set { SetAttribute(UserSettingsAttributes.Key, value); }
        }

        public string Value
        {
            get { return Attributes[UserSettingsAttributes.Value] as string; }
            set { SetAttribute(UserSettingsAttributes.Value, value); }
        }
    }
}
