/*
 * Client of a matter; the validator never inspects it, and BirthDate and RegionId may be null.
 */
using System;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkClient
    {
        public string ID { get; set; }
        public string Type { get; set; }
        public string Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public string PostalCode { get; set; }
        public int? RegionId { get; set; }
    }
}
