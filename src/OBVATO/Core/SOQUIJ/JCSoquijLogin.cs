/*
 * Keeps a SOQUIJ user name, last statement import time and password, where the password lives only
 * in encrypted form in SecuredPassword: setting Password encrypts it through the shared
 * SoquijPasswordEncryptor and reading it decrypts.
 */
using OBVATO.Utilities;

using Newtonsoft.Json;

using System;
using System.Runtime.CompilerServices;

namespace OBVATO.Core.SOQUIJ
{
    public class JCSoquijLogin
    {
        public string UserName { get; set; }

        /// <summary>
        /// Excluded from JSON so only the encrypted SecuredPassword is serialized.
        /// </summary>
        [JsonIgnore]
        public string Password
        {
            get { return Unsecure(SecuredPassword); }
            set { SecuredPassword = Secure(value); }
        }

        public DateTime? LastStatementImport { get; set; }

        private string Secure(string value)
        {
            return Singleton<SoquijPasswordEncryptor>.Instance.EncryptPassword(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Unsecure(string value)
        {
            return Singleton<SoquijPasswordEncryptor>.Instance.DecryptPassword(value);
        }

        public string SecuredPassword { get; set; }
    }
}
