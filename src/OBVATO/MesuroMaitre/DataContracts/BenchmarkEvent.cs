/*
 * Root of a posted benchmark payload; Date's year and month set the period that invoices and
 * transactions must fall in.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkEvent
    {
        public string AppID { get; set; }
        public string LawFirmID { get; set; }
        public DateTime Date { get; set; }
        public List<BenchmarkOffice> Offices { get; set; }
    }
}
