/*
 * Payment or radiation entry; validation needs an ID and a same-month Date.
 */
using System;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkTransaction
    {
        public string ID { get; set; }
        public decimal Amount { get; set; }
        public DateTime Date { get; set; }
    }
}
