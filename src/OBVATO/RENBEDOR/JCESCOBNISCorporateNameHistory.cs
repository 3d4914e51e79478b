using System;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// A former name of a corporation and the date it took effect, from a profile report.
    /// </summary>
    public class JCESCOBNISCorporateNameHistory
    {
        public string CorporateName { get; set; }
        public DateTime? EffectiveDate { get; set; }
    }
}
