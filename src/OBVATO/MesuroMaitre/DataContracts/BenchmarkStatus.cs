/*
 * A status result made of a numeric code and a message.
 */
namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkStatus
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
