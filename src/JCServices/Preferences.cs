using System;
using System.Configuration;

namespace JCServices
{
    /// <summary>
    /// The preferences of this installation of the program, read from its configuration file
    /// (appSettings). ExpertMode: the error messages also give the technical details that
    /// support asks for (the id of the transaction, the version of the program).
    /// </summary>
    public class Preferences
    {
        public const string c_ExpertModeKey = "ExpertMode";

        /// <summary>
        /// Set by the appSettings key ExpertMode ("true"); off when the key is missing or not a
        /// boolean.
        /// </summary>
        public bool ExpertMode
        {
            get
            {
                bool expertMode;
                return bool.TryParse(ConfigurationManager.AppSettings[c_ExpertModeKey], out expertMode) && expertMode;
            }
        }
    }
}
