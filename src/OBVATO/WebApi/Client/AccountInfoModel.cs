/*
 * Plain data holder for account details: names, a numeric title, gender and language as strings,
 * email and an IsMoralActor flag.
 */
namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model AccountInfoModel
    public class AccountInfoModel
    {
        public bool IsMoralActor { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Title { get; set; }
        public string Gender { get; set; }
        public string Email { get; set; }
        public string Language { get; set; }
    }
}
