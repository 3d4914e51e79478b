using System;

namespace OBVATO.Reporting
{
    /*
     * Page à regrouper les éléments à presenter pour l'information d'un mois
     */
    public class RpTrustMonthly
    {
        public DateTime FirstDay { get; set; }
        public string Month { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
    }
}
