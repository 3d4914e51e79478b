/*
 * Plain data holder with an integer id and a service API key.
 */
namespace OBVATO.WebApi.Client
{
    public class DeleteForm
    {
        public int Id { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
