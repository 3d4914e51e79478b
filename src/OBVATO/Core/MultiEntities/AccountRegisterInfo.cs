using System;
using System.Security.Cryptography;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// What a registration of an account on the hub gives: the login (e-mail) and its password
    /// (temporary or not), the language of its e-mails, the roles and access type it gets in the
    /// entity, the activation to run and the action to run once registered. The derived classes
    /// carry the person (AccountRegisterInfoPhysicalActor) or the organization
    /// (AccountRegisterInfoMoralActor) that the account's actor is created from.
    /// </summary>
    public abstract class AccountRegisterInfo
    {
        private const string c_TempPasswordChars = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const int c_TempPasswordLength = 12;

        public string Email { get; set; }
        public string Password { get; set; }
        public bool PasswordIsTemporary { get; set; }
        public string LanguageIsoCode { get; set; }
        public string ActivationConfigName { get; set; }
        public string PostRegisterActionKey { get; set; }
        public string ExternalUserValidationClassName { get; set; }
        public string[] RoleNames { get; set; }
        public string AccessTypeCode { get; set; }
        public string ExternalId { get; set; }

        /// <summary>
        /// An e-mail is needed, and the password too unless checkPassword is false (an e-mail sent
        /// about an existing account needs none); the derived classes add the actor's names.
        /// </summary>
        public virtual bool IsValid(bool checkPassword = true)
        {
            if (string.IsNullOrWhiteSpace(Email))
                return false;
            return !checkPassword || !string.IsNullOrWhiteSpace(Password);
        }

        /// <summary>
        /// A new actor of the account (not saved), in the registration's language.
        /// </summary>
        public abstract Actor CreateActor(Context context);

        /// <summary>
        /// The registration of the actor's account under that login, with that password; the
        /// language is the actor's (French when it has none).
        /// </summary>
        public static AccountRegisterInfo Create(string email, string password, Actor actor)
        {
            AccountRegisterInfo info;
            MoralActor moralActor = actor as MoralActor;
            if (moralActor != null)
            {
                info = new AccountRegisterInfoMoralActor { Name = moralActor.Name };
            }
            else
            {
                PhysicalActor physicalActor = actor as PhysicalActor;
                info = new AccountRegisterInfoPhysicalActor
                {
                    FirstName = physicalActor?.FirstName,
                    LastName = physicalActor?.LastName,
                    Gender = physicalActor != null ? physicalActor.Gender : default(Gender),
                    Title = physicalActor?.Title != null ? physicalActor.Title.SystemId : 0
                };
            }

            info.Email = email;
            info.Password = password;
            info.LanguageIsoCode = actor?.Language?.Code ?? "fr";
            return info;
        }

        /// <summary>
        /// As Create, with a new random password that the user must change.
        /// </summary>
        public static AccountRegisterInfo CreateWithTempPassword(string email, Actor actor)
        {
            AccountRegisterInfo info = Create(email, NewTempPassword(), actor);
            info.PasswordIsTemporary = true;
            return info;
        }

        private static string NewTempPassword()
        {
            byte[] bytes = new byte[c_TempPasswordLength];
            using (var generator = new RNGCryptoServiceProvider())
            {
                generator.GetBytes(bytes);
            }

            char[] chars = new char[c_TempPasswordLength];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = c_TempPasswordChars[bytes[i] % c_TempPasswordChars.Length];
            return new string(chars);
        }
    }
}
