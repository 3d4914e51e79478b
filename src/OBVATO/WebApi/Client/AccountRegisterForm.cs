/*
 * Flat data holder for registering an account: email and password, language, role names, actor and
 * entity details, redirect URLs, a welcome-mail flag and a service API key. CreateSSOAccountForm
 * and EntityCreationForm each nest one of these.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.WebApi.Client
{
    public class AccountRegisterForm
    {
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
        /// ActorType and Title are plain int codes, while Gender uses the Gender enum from the core
        /// data objects.
        /// </summary>
        public int ActorType { get; set; }
        public string EntityKey { get; set; }
        public string EntityName { get; set; }
        public string RedirectUrl { get; set; }
        public string EntityCreationRedirectUrl { get; set; }
        public bool DontSendWelcome { get; set; }
        public int Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Gender Gender { get; set; }
        public string Name { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
