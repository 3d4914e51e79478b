/*
 * Pairs a ClaimsKey with a nested AccountRegisterForm.
 */
namespace OBVATO.WebApi.Client
{
    public class CreateSSOAccountForm
    {
        public string ClaimsKey { get; set; }
        public AccountRegisterForm Register { get; set; }
    }
}
