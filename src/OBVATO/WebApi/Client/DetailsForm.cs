/*
 * Plain data holder with only an integer Id.
 */
namespace OBVATO.WebApi.Client
{
    public class DetailsForm
    {
        public int Id { get; set; }
    }
}
