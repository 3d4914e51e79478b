/*
 * Request form that adds a postal code to the base date range.
 */
namespace OBVATO.MesuroMaitre.DataContracts
{
    public class GetRegionForm : BaseForm
    {
        public string PostalCode { get; set; }
    }
}
