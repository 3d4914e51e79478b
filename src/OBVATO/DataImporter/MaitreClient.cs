/*
 * Flat client record of auto-properties. Links to other records are int IDs, with several
 * responsible or source IDs kept side by side, and nothing here checks them.
 */
using System;

namespace OBVATO.DataImporter
{
    public class MaitreClient
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Nom { get; set; }
        public int AvocatResponsableID { get; set; }
        public int AvocatSourceID { get; set; }
        public int GroupClientID { get; set; }
        public short Langue { get; set; }
        /// <summary>
        /// Both dates are nullable, so either can stay null when unknown.
        /// </summary>
        public DateTime? DateOuverture { get; set; }
        public DateTime? DateFermeture { get; set; }
        /// <summary>
        /// TaxableTPS, TaxableTVQ and Langue are shorts and Interet is a byte, not bool, so values
        /// other than 0 and 1 can be stored.
        /// </summary>
        public short TaxableTPS { get; set; }
        public short TaxableTVQ { get; set; }
        public byte Interet { get; set; }
        public int AvocatRespFactID { get; set; }
        public int BureauID { get; set; }
        public int pDeviseID { get; set; }
        public int pCodeTaxeID { get; set; }
        /// <summary>
        /// Two separate contact references; nothing here ties one to the other.
        /// </summary>
        public int ClientContactID { get; set; }
        public int ContactOfClientContactID { get; set; }
    }
}
