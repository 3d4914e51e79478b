/*
 * A matter of an office, with client, open and close dates, billing type and three lists;
 * validation requires ID and ERDId, then checks each list.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkMatter
    {
        public string ID { get; set; }
        public string Type { get; set; }
        public string ERCId { get; set; }
        public string ERDId { get; set; }
        public BenchmarkClient Client { get; set; }
        public DateTime? Open { get; set; }
        public DateTime? Closed { get; set; }
        public string BillingType { get; set; }
        public List<BenchmarkInvoice> Invoices { get; set; }
        /// <summary>
        /// Payments and radiations share the transaction shape, so both get the same ID and
        /// same-month date checks.
        /// </summary>
        public List<BenchmarkTransaction> Payments { get; set; }
        public List<BenchmarkTransaction> Radiations { get; set; }
    }
}
