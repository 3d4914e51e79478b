/*
 * Invoice of a matter; its Date must fall in the event's year and month, and it carries coded
 * activities.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkInvoice
    {
        public string ID { get; set; }
        public DateTime Date { get; set; }
        public decimal? Amount { get; set; }
        public List<BenchmarkActivity> Activities { get; set; }
    }
}
