using System;
using System.Text;
using OBVATO.Utilities;
using OBVATO.Core.SOQUIJ.Settings;
using System.Reflection;

namespace OBVATO.Core.SOQUIJ
{
    /// <summary>
    /// Encryptor class to manage the soquij password
    /// </summary>
    internal class SoquijPasswordEncryptor : Singleton<SoquijPasswordEncryptor>
    {
        #region Members

        /// <summary>
        /// Built once per singleton; the key and IV are derived from this assembly, so a different
        /// assembly name or GUID cannot decrypt stored passwords.
        /// </summary>
        private Encryptor m_encryptor = null;

        #endregion

        #region Constructor

        /// <summary>
        /// private constructor
        /// </summary>
        private SoquijPasswordEncryptor()
        {
            //Generate the initialization vector
            byte[] IV = ComputeInitializationVector();

            //Generate the key for the encryptor
            byte[] key = Encryptor.GenerateKey(ComputeKey(), IV);

            //Create the crypto service provider
            m_encryptor = new Encryptor(key, IV);
        }

        #endregion

        #region Encryption / Decryption

        /// <summary>
        /// Encrypt a SOQUIJ password
        /// </summary>
        /// <param name="password">The text to encrypt</param>
        /// <returns>The encryted text</returns>
        public String EncryptPassword(String password)
        {
            return m_encryptor.Encrypt(password);
        }

        /// <summary>
        /// Decrypt a SOQUIJ password
        /// </summary>
        /// <param name="password">The text to decrypt</param>
        /// <returns>The decrypted text</returns>
        internal string DecryptPassword(string password)
        {
            //Check that this method is called from this assembly
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                // Callers outside this assembly get an empty string instead of the password.
                return string.Empty;
            }
            return m_encryptor.Decrypt(password);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Computes the SOQUIJ key
        /// </summary>
        /// <returns></returns>
        private string ComputeKey()
        {
            //Check that this method is called from this assembly
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }

            //Produce the key based on calling assembly
            var assembly = Assembly.GetCallingAssembly();
            var guid = (System.Runtime.InteropServices.GuidAttribute)assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true)[0];
            //Make a hash from the key and the name and type of the ExecutingAssembly
            byte[] resources = Encryptor.GenerateHash(assembly.GetName().Name + guid.Value, 20);
            uint[] positions = new uint[resources.Length - 2];
            // 20 hash bytes give 18 positions, each masked to 0 to 4095.
            for (var i = 0; i < positions.Length; ++i)
            {
                positions[i] = BitConverter.ToUInt16(resources, i);
                // we want the pronounced letters to be in below specific length
                positions[i] &= 0xFFF;
            }
            return ComputeKey(positions);
        }

        /// <summary>
        /// Computes the license key
        /// </summary>
        /// <param name="positions"></param>
        /// <returns></returns>
        private string ComputeKey(uint[] positions)
        {
            //Check that this method is called from this assembly
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            byte[] privateResources = Settings.PrivateResources.data;
            foreach (uint pos in positions)
            {
                int pass = (int) pos;
                // Same layout as the module settings key: each position picks one UTF-16 character
                // after a 2-byte offset.
                builder.Append(BitConverter.ToChar(privateResources, pass * 2 + 2));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Compute the initialization vector
        /// </summary>
        /// <returns></returns>
        private byte[] ComputeInitializationVector()
        {
            StringBuilder builder = new StringBuilder();
            // The IV hash uses the calling assembly's name together with this type's full name, so
            // renaming either changes the 16-byte IV.
            builder.Append(Assembly.GetCallingAssembly().GetName().Name);
            builder.Append(GetType().FullName);
            return Encryptor.GenerateHash(builder.ToString(), 16);
        }

        #endregion
    }
}
