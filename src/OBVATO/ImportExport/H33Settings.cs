using System;
using System.Net.NetworkInformation;

using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Startup;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Processing;
using OBVATO.Core.Security;

using OBVATO.Classes;

using OBVATO.Utilities;


namespace OBVATO.ImportExport
{
    /// <summary>
    /// Base settings class for this module. It has no encryptor of its own, and versioned
    /// subclasses supply one.
    /// </summary>
    public class H33Settings : Settings
    {
        /// <summary>
        /// H33 module settings constructor.
        /// </summary>
        /// <param name="module">Module.</param>
        /// <param name="version">Settings version.</param>
        /// <param name="keyPassword">The crypto key.</param>
        /// <param name="context">Context.</param>
        public H33Settings(Module module, Version version, String keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

		/// <summary>
		/// Overrides the in base class invoked method to create encoder
		/// to crypt settings.
		/// </summary>
		/// <param name="keyPassword">Crypto password.</param>
		/// <returns>Encryptor object to perfomr crypto operations.</returns>
		protected override Encryptor CreateEncryptor(String keyPassword)
		{
			return null;
		}
    }
}
