/*
 * Models a two-part key, an entity key and an identity key joined by "-", that can be parsed from
 * a string, generated for an entity and written back out. TryParse and Generate fill both
 * properties, and ToString joins them again, so parsing and printing round-trip for parts that
 * contain no "-". Hash codes come from the joined string, so two instances with equal parts hash
 * alike.
 */
using System;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities.utils
{
	/// <summary>
	/// Conflict registration key.
	/// </summary>
	public class ConflictRegistrationKey
	{
		private const string c_delimiter = "-";//separates the entity key and the identity key
        private Logger m_logger;//will be lazy loaded

		/// <summary>
		/// Initializes a new instance of the <see cref="OBVATO.Core.MultiEntities.utils.ConflictRegistrationKey"/> class.
		/// </summary>
		public ConflictRegistrationKey()
		{
		}

		/// <summary>
		/// Try to instantiate a ConflictRegistrationKey from a string or something else. 
		/// If something that looks like a entitykey-identitykey string... create a new instance and set
		/// the two properties ConflictEntityKey and IdentityKey
		/// </summary>
		/// <returns><c>true</c>, if parse was valid, <c>false</c> otherwise.</returns>
		/// <param name="registrationKeyStr">Registration key string.</param>
		/// <param name="registrationKey">Registration key.</param>
		public static bool TryParse(string registrationKeyStr, out ConflictRegistrationKey registrationKey)
		{
			// The out value stays null on every failure path.
			registrationKey = null;

			if (string.IsNullOrWhiteSpace(registrationKeyStr))//check empty strings
			{
				Logger.GetLogger("ConflictRegistrationKey").Error("The conflict registration key is empty.", registrationKeyStr);
				return false;
			}

			// RemoveEmptyEntries drops empty pieces, so "a--b" and "-a-b" still yield two tokens
			// and parse as a and b, while "a-b-c" yields three and is rejected. An entity key
			// holding "-" therefore cannot be read back from ToString output.
			string[] tokens = registrationKeyStr.Split(new string[] { ConflictRegistrationKey.c_delimiter }, StringSplitOptions.RemoveEmptyEntries);
			if(tokens.Length != 2 )
			{
				Logger.GetLogger("ConflictRegistrationKey").Error("{0} is an invalid conflict registration key.", registrationKeyStr);
				return false;
			}

			registrationKey = new ConflictRegistrationKey
			{
				ConflictEntityKey = tokens[0],
				IdentityKey = tokens[1]
			};

			return true;
		}

		/// <summary>
		/// Set the two parts of the conflict registration key; one is the expected entity key and the rest is generated
		/// </summary>
		/// <returns>ConflictRegistrationKey</returns>
		/// <param name="entityKey">Entity key.</param>
		public static ConflictRegistrationKey Generate(string entityKey)
		{
			if (string.IsNullOrWhiteSpace(entityKey))
			{
				Logger.GetLogger("ConflictRegistrationKey").Error("entityKey is empty.", entityKey);
				return null;
			}

			// The identity part comes from NameGenerator; a blank entityKey returns null rather
			// than a key.
			return new ConflictRegistrationKey
			{
				ConflictEntityKey = entityKey,
				IdentityKey = NameGenerator.Generate("{dlu,16}", true)
			};
		}

		#region Overriden System.Object

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// Either part being blank gives an empty string rather than a half key such as "abc-".
			if (string.IsNullOrWhiteSpace(ConflictEntityKey))
				return string.Empty;

			if (string.IsNullOrWhiteSpace(IdentityKey))
				return string.Empty;

			return string.Format("{0}{1}{2}", ConflictEntityKey, ConflictRegistrationKey.c_delimiter, IdentityKey);
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// Every instance that is missing a part shares the hash of the empty string.
			return this.ToString().GetHashCode();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the conflict entity key.
		/// </summary>
		/// <value>The conflict entity key.</value>
		public string ConflictEntityKey
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identity key.
		/// </summary>
		/// <value>The identity key.</value>
		public string IdentityKey
		{
			get;
			set;
		}

        /// <summary>
        /// Logger object for the class
        /// </summary>
        /// <value>The log.</value>
        private Logger Log
        {
            get
            {
                // The logger is created on first access and kept in the instance field.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("ConflictRegistrationKey");

                return m_logger;
            }
        }
        #endregion
    }
}
