using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using OBVATO.Core.Resources;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// The key and IV are derived from this assembly's name, its Guid attribute, this type's full
    /// name and an embedded resource. Stored passwords therefore decrypt only under the same
    /// assembly identity.
    /// </summary>
    internal class CorePasswordEncryptor : Singleton<CorePasswordEncryptor>
    {
        private Encryptor m_encryptor;

        private CorePasswordEncryptor()
        {
            // Compute an initialization Vector
            byte[] IV = ComputeInitializationVector();
            // Compute the key using the initialization vector
            byte[] key = Encryptor.GenerateKey(ComputeKey(), IV);
            // Create the encryptor
            m_encryptor = new Encryptor(key, IV);
        }

        public string EncryptPassword(string password)
        {
            return m_encryptor.Encrypt(password);
        }

        internal string DecryptPassword(string password)
        {
            // Callers from another assembly get an empty string instead of the plaintext.
            if(Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                // Only allowed to call this from within the jcCore assembly
                // Otherwise, we will return an empty string. (Nothing special, but is ok for the encryptor)
                return string.Empty;
            }
            return m_encryptor.Decrypt(password);
        }

        private string ComputeKey()
        {
            // The same guard applies here: a call from another assembly yields an empty key
            // string.
            if(Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                // Only allowed to call this from within the jcCore assembly
                // otherwise, we'll return an empty string
                return string.Empty;
            }
            var currentAsembly = Assembly.GetCallingAssembly();
            // Indexing [0] throws if the assembly carries no GuidAttribute.
            var guidAttribute = (GuidAttribute)currentAsembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            byte[] data = Encryptor.GenerateHash(currentAsembly.GetName().Name + guidAttribute.Value, 20);
            // A 20-byte hash gives 18 positions, each read from two overlapping bytes at
            // successive offsets (bytes 0-1, 1-2, and so on).
            uint[] positions = new uint[data.Length - 2];

            for (int index = 0; index < positions.Length; ++index)
            {
                positions[index] = BitConverter.ToUInt16(data, index);
                // Masking to 12 bits keeps each position within 0..4095.
                positions[index] &= 0xFFF;
            }

            return ComputeKey(positions);
        }

        private string ComputeKey(uint[] positions)
        {
            if(Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                // Only allowed to call this from within the jcCore assembly
                // otherwise, we'll return an empty string
                return string.Empty;
            }
            StringBuilder keyBuilder = new StringBuilder();
            byte[] data = PrivateResources.data;
            foreach(uint position in positions)
            {
                int p = (int) position;
                // Each position selects a two-byte char after a two-byte offset. Position 4095
                // reads bytes 8192-8193, so the resource must hold at least 8194 bytes.
                keyBuilder.Append(BitConverter.ToChar(data, p*2 + 2));
            }

            return keyBuilder.ToString();
        }

        private byte[] ComputeInitializationVector()
        {
            // Only the constructor calls this, so the calling assembly is this one.
            var assemblyName = Assembly.GetCallingAssembly().GetName().Name;
            var type = GetType();

            var sb = new StringBuilder();
            sb.Append(assemblyName);
            sb.Append(type.FullName);
            // A 16-byte hash is used as the IV for the encryptor.
            return Encryptor.GenerateHash(sb.ToString(), 16);
        }

    }
}
