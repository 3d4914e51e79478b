/*
 * Pairs an ActionKey with a nested AccountRegisterForm.
 */
namespace OBVATO.WebApi.Client
{
    public class EntityCreationForm
    {
        public string ActionKey { get; set; }
        public AccountRegisterForm Register { get; set; }
    }
}
