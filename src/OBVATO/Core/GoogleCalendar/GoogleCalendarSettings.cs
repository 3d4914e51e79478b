using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.GoogleCalendar
{
    #region Settings

    /// <summary>
    ///     Basis Settings class.
    /// </summary>
    public class GoogleCalendarSettings : Settings
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GoogleCalendarSettings" /> class.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="version">The version.</param>
        /// <param name="keyPassword">The key password.</param>
        public GoogleCalendarSettings(Module module, Version version, string keyPassword, Context context = null) : 
            base(module, version, keyPassword, context)
        {
        }

        /// <summary>
        ///     Create an Encryptor instance.
        /// </summary>
        /// <param name="keyPassword">The key password.</param>
        /// <returns>Returns an Encryptor instance</returns>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            // The base settings class supplies no encryptor; the versioned subclass provides one.
            return null;
        }
    }
    #endregion
}
