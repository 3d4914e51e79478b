/*
 * One office of the law firm holding its matters; within an event, office IDs must be present and
 * unique, while Matters may be null or empty.
 */
using System.Collections.Generic;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkOffice
    {
        public string ID { get; set; }
        public string PostalCode { get; set; }
        public int NbEmploye { get; set; }
        public string ERBId { get; set; }
        public int? RegionId { get; set; }
        public List<BenchmarkMatter> Matters { get; set; }
        public string ActorName { get; set; }
    }
}
