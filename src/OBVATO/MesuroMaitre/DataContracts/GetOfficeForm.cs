/*
 * Request form that adds one office ID to the base date range.
 */
namespace OBVATO.MesuroMaitre.DataContracts
{
    public class GetOfficeForm : BaseForm
    {
        public string OfficeId { get; set; }
    }
}
