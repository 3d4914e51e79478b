/*
 * Encrypts and decrypts passwords through one shared Encryptor whose key and initialization vector
 * are derived at construction from this assembly's identity. The constructor first hashes the
 * assembly name and this type's full name into a 16-byte vector. It then builds a key string by
 * hashing the assembly name and its GUID attribute into positions that pick characters from
 * PrivateResources.data, and hands both to Encryptor. Decryption and key derivation return an
 * empty string when reached from another assembly, and log both assembly names.
 */
using System;
using OBVATO.Utilities;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Password encryption helper
    /// </summary>
    public class PasswordEncryptor : Singleton<PasswordEncryptor>
	{
		/// <summary>
		/// The encyptor
		/// </summary>
		Encryptor m_encryptor;

        /// <summary>
        /// Created on the first use of Log and reused after that.
        /// </summary>
        private Logger m_logger;//will be lazy loaded

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="OBVATO.Core.MultiEntities.PasswordEncryptor"/> class.
		/// </summary>
		private PasswordEncryptor()
		{
            // The vector is computed before the key because Encryptor.GenerateKey takes it as its
            // second input.
            byte[]vector=ComputeInitializationVector();
            byte[] truekey=Encryptor.GenerateKey(ComputeKey(),vector);
			m_encryptor = new Encryptor(truekey,vector);
		}
		#endregion

		#region Properties

        /// <summary>
        /// Logger for the class
        /// </summary>
        /// <value>The log.</value>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("PasswordEncryptor");

                return m_logger;
            }
        }
		#endregion

		#region Public methods
		/// <summary>
		/// Encrypts the password.
		/// </summary>
		/// <returns>The password.</returns>
		/// <param name="password">Password.</param>
		public string EncryptPassword(string password)
		{
			return m_encryptor.Encrypt(password);
		}
        #endregion

        #region Internal formulea

        /// <summary>
        /// Decrypts the password.
        /// </summary>
        /// <returns>The password.</returns>
        /// <param name="password">Password.</param>
        internal string DecryptPassword(string password)
        {
            // A caller from another assembly gets an empty string rather than an exception, and
            // the mismatch is written to the log.
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                Log.Error(string.Format("Calling assembly is not allowed. The call assembly is {0} and the executing assembly is {1}", Assembly.GetCallingAssembly().GetName(), Assembly.GetExecutingAssembly().GetName()));
                return string.Empty;
            }
            else
                return m_encryptor.Decrypt(password);
        }

        /// <summary>
        /// Generates the key.
        /// </summary>
        /// <returns>The key.</returns>
        private string ComputeKey()
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                Log.Error(string.Format("Calling assembly is not allowed. The call assembly is {0} and the executing assembly is {1}", Assembly.GetCallingAssembly().GetName(), Assembly.GetExecutingAssembly().GetName()));
                return string.Empty;
            }
            else
            {
                Assembly assembly = Assembly.GetCallingAssembly();
                // Takes the first GuidAttribute; an assembly without one makes the [0] index
                // throw.
                GuidAttribute e = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
                byte[] hash = Encryptor.GenerateHash(assembly.GetName().Name + e.Value, 20);
                // With a 20-byte hash this gives 18 positions, one for each start offset whose
                // two-byte read stays inside the hash.
                UInt32[] positions = new uint[hash.Length - 2];
                for (int i = 0; i < positions.Length; i++)
                {
                    // Reads overlap: position i uses hash bytes i and i+1, so neighbouring
                    // positions share a byte.
                    positions[i] = BitConverter.ToUInt16(hash, i);
                    // The mask keeps the low 12 bits, so each position lies between 0 and 4095;
                    // for example, a read of 0x1234 becomes 0x234, which is 564.
                    positions[i] &= 0xFFF;
                }
                return ComputeKey(positions);
            }
        }

        /// <summary>
        /// Computes the key.
        /// </summary>
        /// <param name="positions">Positions.</param>
        private string ComputeKey( UInt32[]  positions)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                Log.Error(string.Format("Calling assembly is not allowed. The call assembly is {0} and the executing assembly is {1}", Assembly.GetCallingAssembly().GetName(), Assembly.GetExecutingAssembly().GetName()));
                return string.Empty;
            }
            else
            {
                System.Text.StringBuilder key = new System.Text.StringBuilder();
                byte[] pri = PrivateResources.data;
                foreach (UInt32 pos in positions)
                {
                    int i = (int)pos;
                    // Each position picks the two-byte char starting at pos*2+2, which skips the
                    // first two bytes. Position 564 reads bytes 1130 and 1131, and the largest
                    // position, 4095, needs data to be at least 8194 bytes long.
                    key.Append(BitConverter.ToChar(pri, i * 2 + 2));
                }
                return key.ToString();
            }
        }

        /// <summary>
        /// Computes the initialization vector.
        /// </summary>
        /// <returns>The initialization vector.</returns>
        private byte[] ComputeInitializationVector()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Assembly.GetCallingAssembly().GetName().Name);
            builder.Append(this.GetType().FullName);
            // The 16-byte hash depends only on the calling assembly's name and this type's name,
            // so every process running the same assembly derives the same vector.
            return Encryptor.GenerateHash(builder.ToString(), 16);
        }
        #endregion
    }
}
