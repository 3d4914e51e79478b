/*
 * Invoice activity line; the validator requires Code to match an ActivityCodes value.
 */
namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkActivity
    {
        public string Code { get; set; }
        public string LawyerId { get; set; }
        public decimal? Unit { get; set; }
        public decimal? Amount { get; set; }
    }
}
