/*
 * Encrypts and decrypts strings with AES, using the provider's default mode and padding, with a
 * key and 16-byte IV fixed per instance, and writes the ciphertext as lowercase hex. The public
 * static operations first require that the calling assembly's signing certificate has the same
 * serial number as this assembly's; otherwise, or on bad arguments, they return null.
 * CreateForAssembly derives the IV from a hash of the caller's name and GUID attribute, picks
 * password characters from a caller-supplied data block at positions taken from that hash, and
 * stretches them with PBKDF2 into a 32-byte key. Salting wraps the plaintext in the two halves of
 * the salt, swapped.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Globalization;
using OBVATO.Utilities.Logging;

namespace OBVATO.Utilities
{
    #region Classes

    public class Encryptor
    {
        #region Initialization

        /// <summary>
        /// The arrays are stored as given; the key's length sets the AES key size, and an IV that
        /// is not 16 bytes makes every call return null.
        /// </summary>
        public Encryptor( byte[] password, byte[] initializationVector)
        {
            m_password = password;
            m_initializationVector = initializationVector;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The static overload is called from this assembly, so its caller check compares this
        /// assembly with itself.
        /// </summary>
        public string Encrypt( string plainText)
        {
            return Encrypt(plainText, m_password, m_initializationVector);
        }

        public string Decrypt( string cryptedText)
        {
            return Decrypt(cryptedText, m_password, m_initializationVector);
        }

        /// <summary>
        /// A null or empty salt is the same as no salt.
        /// </summary>
        public string Encrypt( string plainText, string salt)
        {
            if (string.IsNullOrEmpty(salt))
                return Encrypt(plainText);

            // E.g. salt "abcd" splits into "cd" and "ab", so "x" is encrypted as "cdxab".
            string plainTextSalted = SaltText(plainText, salt);
            return Encrypt(plainTextSalted);
        }

        public string Decrypt( string cryptedText, string salt)
        {
            if (string.IsNullOrEmpty(salt))
                return Decrypt(cryptedText);

            // A null result from a failed decryption is passed on; otherwise the salt halves are
            // removed by length.
            string crypedText = Decrypt(cryptedText);
            if (crypedText == null)
                return null;
            return UnsaltText(crypedText, salt);
        }

        /// <summary>
        /// The plaintext is UTF-8 encoded, encrypted and returned as hex; any exception leaves the
        /// result null.
        /// </summary>
        public static string Encrypt( string plainText, byte[] password, byte[] initializationVector)
        {
            if (password == null || initializationVector == null || initializationVector.Length != 16)
                return null;

            // GetCallingAssembly returns the assembly of the method that called this one, which
            // the certificate check then inspects.
            Assembly callerAssembly = Assembly.GetCallingAssembly();
            if (!IsAssemblyAllowed(callerAssembly))
                return null;

            string cryptedText = null;
            try
            {
                using ( AesCryptoServiceProvider aesCryptoServiceProvider = CreateAes(password, initializationVector))
                {   
                    using ( ICryptoTransform encryptor = aesCryptoServiceProvider.CreateEncryptor(aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV))
                    {
                        using ( MemoryStream msEncrypt = new MemoryStream())
                        {
                            // Disposing the CryptoStream writes the final padded block into
                            // msEncrypt, so the array is read only after this using block ends.
                            using ( CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                            {
                                byte[] plainTextData = Encoding.UTF8.GetBytes(plainText);
                                csEncrypt.Write(plainTextData, 0, plainTextData.Length);
                            }
                            // Each byte becomes two lowercase hex digits, e.g. 0x0A, 0xFF gives
                            // "0aff".
                            cryptedText = GetString(msEncrypt.ToArray());
                        }
                    }
                }
            }
            catch
            {
            }

            return cryptedText;
        }

        /// <summary>
        /// Reverses Encrypt: hex to bytes, decrypt, then read the bytes as text. Any failure is
        /// logged and gives null.
        /// </summary>
        public static string Decrypt( string encryptedText, byte[] password, byte[] initializationVector)
        {
            if (password == null || initializationVector == null || initializationVector.Length != 16)
                return null;

            Assembly callerAssembly = Assembly.GetCallingAssembly();
            if (!IsAssemblyAllowed(callerAssembly))
                return null;

            string plainText = null;

            try
            {
                using ( AesCryptoServiceProvider aesCryptoServiceProvider = CreateAes(password, initializationVector))
                {
                    using ( ICryptoTransform decryptor = aesCryptoServiceProvider.CreateDecryptor(aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV))
                    {
                        using ( MemoryStream msDecrypt = new MemoryStream(GetBytes(encryptedText)))
                        {
                            using ( CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                using ( StreamReader reader = new StreamReader(csDecrypt))
                                {
                                    plainText = reader.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception ex)
            {
                string errorMessage = String.Format("Error on decrypt.\nError: {0}.\nParams:\nencryptedText: {1}", new object[] { ex, encryptedText });
                Log.Error( errorMessage );
            }

            return plainText;
        }

        /// <summary>
        /// Returns the first size bytes of the SHA-1 hash of the UTF-8 text, with size clamped to
        /// 1..20; e.g. 16 keeps the first 16 of the 20 bytes. Blank text, a rejected caller or a
        /// failure gives null.
        /// </summary>
        public static byte[] GenerateHash( string initializationKey, byte size = 20)
        {
            if (string.IsNullOrWhiteSpace(initializationKey))
                return null;

            Assembly callerAssembly = Assembly.GetCallingAssembly();
            if (!IsAssemblyAllowed(callerAssembly))
                return null;

            if (size > 20)
                size = 20;

            if ( size < 1 )
                size = 1;

            byte[] hash = null;

            try
            {
                using ( SHA1 sha = new SHA1CryptoServiceProvider())
                {
                    byte[] hashKey = sha.ComputeHash(Encoding.UTF8.GetBytes(initializationKey));

                    hash = new byte[size];
                    Array.Copy(hashKey, hash, size);
                }
            }
            catch
            {
            }

            return hash;
        }

        public static byte[] GenerateKey( string password, byte[] initializationVector)
        {
            if (string.IsNullOrWhiteSpace(password) || initializationVector == null || initializationVector.Length != 16)
                return null;

            Assembly callerAssembly = Assembly.GetCallingAssembly();
            if (!IsAssemblyAllowed(callerAssembly))
                return null;

            byte[] key = null;

            try
            {
                // Rfc2898DeriveBytes (PBKDF2) uses the IV as salt with the class's default
                // iteration count. Taking 32 bytes makes CreateAes set a 256-bit key.
                using ( Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, initializationVector))
                {
                    key = derive.GetBytes(32);
                }
            }
            catch
            {
            }

            return key;
        }

        /// <summary>
        /// The length is clamped to 8..32 before it is put into the pattern passed to
        /// NameGenerator.Generate.
        /// </summary>
        public static string GenerateSalt( int length = 16)
        {
            if (length < 8)
                length = 8;

            if (length > 32)
                length = 32;

            return NameGenerator.Generate(String.Format("dlu[%$#&*@!],{0}", length), true);
        }

        #endregion

        #region Factories

        /// <summary>
        /// Returns null for data shorter than 8192 bytes or for a caller whose certificate does not
        /// match.
        /// </summary>
        public static Encryptor CreateForAssembly( byte[] data)
        {
            if (data == null || data.Length < 8192)
                return null;

            Assembly callerAssembly = Assembly.GetCallingAssembly();
            if (!IsAssemblyAllowed(callerAssembly))
                return null;

            // Both values depend only on the caller's name, GUID attribute and data, so the same
            // inputs always rebuild the same Encryptor. The IV doubles as the PBKDF2 salt.
            byte[] vector = ComputeInitializationVector(callerAssembly);
            return new Encryptor(GenerateKey(ComputeKey(callerAssembly, data), vector), vector);
        }

        #endregion


        #region Private functions

        private static AesCryptoServiceProvider CreateAes( byte[] password, byte[] initializationVector)
        {
            AesCryptoServiceProvider rVal = null;
            try
            {
                rVal = new AesCryptoServiceProvider();
                // The key size is set from the password length in bits, so the password must be
                // 16, 24 or 32 bytes. Any other length throws; the provider is then disposed and
                // the exception rethrown to the caller's catch.
                rVal.KeySize = password.Length * 8;
                rVal.Key = password;
                rVal.IV = initializationVector;
            }
            catch
            {
                if (rVal != null)
                    rVal.Dispose();
                throw;
            }

            return rVal;
        }

        private static string GetString( byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);

            for ( int i = 0; i < data.Length; i++ )
                sb.Append(data[i].ToString("x2"));

            return sb.ToString();
        }

        /// <summary>
        /// Reads two hex digits per byte, e.g. "0aff" gives 0x0A, 0xFF. A trailing odd digit is
        /// dropped, and non-hex characters throw.
        /// </summary>
        private static byte[] GetBytes( string hexString)
        {
            byte[] result = new byte[hexString.Length / 2];

            for ( int i = 0; i < result.Length; i++ )
            {
                string hexValue = hexString.Substring(i * 2, 2);
                result[i] = byte.Parse(hexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return result;
        }

        /// <summary>
        /// True only when certificates can be read from both this assembly's file and the given
        /// one's, and their serial numbers are equal; any exception gives false.
        /// </summary>
        private static bool IsAssemblyAllowed( Assembly assembly)
        {
            bool rVal = false;
            try
            {
                X509Certificate executingAssemblyCertificate = GetCertificate(Assembly.GetExecutingAssembly());
                X509Certificate assemblyToDescribeCertificate = GetCertificate(assembly);
                if (executingAssemblyCertificate != null && assemblyToDescribeCertificate != null && executingAssemblyCertificate.GetSerialNumberString().Equals(assemblyToDescribeCertificate.GetSerialNumberString()))
                    rVal = true;
            }
            catch
            {
            }

            return rVal;
        }

        /// <summary>
        /// Returns an empty string unless its immediate caller is in this assembly. It needs a
        /// GuidAttribute on the assembly; otherwise the index [0] throws.
        /// </summary>
        private static string ComputeKey( Assembly assembly, byte[] data)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return string.Empty;

            GuidAttribute guidAttribute = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            // A 20-byte SHA-1 hash gives 18 overlapping two-byte windows at offsets 0..17, so 18
            // positions are produced.
            byte[] initializationKey = GenerateHash(assembly.GetName().Name + guidAttribute.Value);
            uint[] positions = new uint[initializationKey.Length - 2];

            for ( int i = 0; i < initializationKey.Length - 2; i++ )
            {
                // Each window is read as a 16-bit value in machine byte order and masked to
                // 0..4095, e.g. 0x1234 becomes 0x234.
                positions[i] = BitConverter.ToUInt16(initializationKey, i);
                positions[i] &= 0xFFF;
            }

            return ComputeKey(positions, data);
        }

        private static string ComputeKey( uint[] positions, byte[] data)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return string.Empty;

            StringBuilder key = new StringBuilder();
            foreach ( uint pos in positions )
            {
                int intPos = ( int )pos;
                // Each position selects a two-byte UTF-16 char at byte offset pos * 2 + 2, so the
                // password text has one character per position.
                key.Append(BitConverter.ToChar(data, intPos * 2 + 2));
            }

            return key.ToString();
        }

        /// <summary>
        /// The IV is the first 16 bytes of the SHA-1 hash of the assembly name followed by its
        /// GUID, so an assembly always gets the same IV.
        /// </summary>
        private static byte[] ComputeInitializationVector( Assembly assembly)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return null;

            StringBuilder sb = new StringBuilder();
            sb.Append(assembly.GetName().Name);
            GuidAttribute guidAttribute = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            sb.Append(guidAttribute.Value);

            return GenerateHash(sb.ToString(), 16);
        }

        /// <summary>
        /// Reads the certificate from the signature in the assembly's file; an unsigned or
        /// unreadable file gives null.
        /// </summary>
        private static X509Certificate GetCertificate( Assembly assembly)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return null;

            X509Certificate rVal = null;
            try
            {
                rVal = X509Certificate.CreateFromSignedFile(assembly.Location);
            }
            catch
            {
            }

            return rVal;
        }

        private string SaltText( string plainText, string salt)
        {
            string[] splittedSalt = SplitSalt(salt);
            return String.Format("{0}{1}{2}", splittedSalt[0], plainText, splittedSalt[1]);
        }

        /// <summary>
        /// The first element is the second half of the salt and the second is the first half; for
        /// odd lengths the extra character goes into the first, e.g. "abc" gives "bc" and "a".
        /// </summary>
        private string[] SplitSalt( string salt)
        {
            string[] splittedSalt = new string[2];
            int halfSalt = salt.Length / 2;
            splittedSalt[0] = salt.Substring(halfSalt);
            splittedSalt[1] = salt.Substring(0, halfSalt);
            return splittedSalt;
        }

        /// <summary>
        /// Cuts as many characters from the front as the first half has and as many from the end as
        /// the second half has, without checking that they match; e.g. "cdxab" with salt "abcd"
        /// gives "x".
        /// </summary>
        private string UnsaltText( string saltedText, string salt)
        {
            string[] splittedSalt = SplitSalt(salt);
            return saltedText.Substring(splittedSalt[0].Length, saltedText.Length - splittedSalt[1].Length - splittedSalt[0].Length);
        }

        #endregion

        #region Properties

        private static Logger Log
        {
            get
            {
                if ( m_logger == null)
                    m_logger = Logger.GetLogger( "OBVATO.Utilities.Encryptor" );

                return m_logger;
            }
        }

        #endregion

        #region Member Fields

        /// <summary>
        /// Raw AES key bytes, used as they are, not text.
        /// </summary>
        private byte[] m_password;
        private byte[] m_initializationVector;
        private static Logger m_logger;

        #endregion
    }

    #endregion
}
