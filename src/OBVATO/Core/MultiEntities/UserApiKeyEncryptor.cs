/*
 * Packs an entity key, API key and user name into one encrypted string and unpacks it again.
 * Encrypt serializes the three properties to JSON with Newtonsoft.Json and encrypts the text with
 * the PasswordEncryptor singleton; Decrypt reverses both steps. Both return null instead of
 * throwing.
 */
using OBVATO.Utilities;
using Newtonsoft.Json;

namespace OBVATO.Core.MultiEntities
{
    public class UserApiKeyEncryptor
    {
        /// <summary>
        /// The parameterless constructor lets JsonConvert create instances in Decrypt.
        /// </summary>
        public UserApiKeyEncryptor()
        {
        }

        public string EntityKey { get; set; }
        public string ApiKey { get; set; }
        public string UserName { get; set; }

        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(ApiKey) && !string.IsNullOrWhiteSpace(EntityKey) && !string.IsNullOrWhiteSpace(UserName);
        }

        public static string Encrypt(string userName, string apiKey, string entityKey)
        {
            var encryptor = new UserApiKeyEncryptor()
            {
                ApiKey = apiKey,
                EntityKey = entityKey,
                UserName = userName
            };

            return encryptor.Encrypt();
        }

        internal string Encrypt()
        {
            // All three values must be non-blank; otherwise null is returned and nothing is
            // encrypted.
            if (!IsValid())
                return null;

            string encrypted = null;
            try
            {
                var s = JsonConvert.SerializeObject(this);
                encrypted = Singleton<PasswordEncryptor>.Instance.EncryptPassword(s);
            }
            catch
            {

            }
            return encrypted;
        }

        public static UserApiKeyEncryptor Decrypt(string encryptedValue)
        {
            if (string.IsNullOrWhiteSpace(encryptedValue))
                return null;

            UserApiKeyEncryptor encryptor = null;
            try
            {
                string json = null;
                json = Singleton<PasswordEncryptor>.Instance.DecryptPassword(encryptedValue);

                // The result is not checked with IsValid, so a decrypted value may have blank
                // fields.
                encryptor = JsonConvert.DeserializeObject<UserApiKeyEncryptor>(json);
            }
            catch
            {

            }

            return encryptor;
        }
    }

}
