/*
 * Request form that adds a province code to the base date range.
 */
namespace OBVATO.MesuroMaitre.DataContracts
{
    public class GetProvinceForm : BaseForm
    {
        public string ProvinceCode { get; set; }
    }
}
