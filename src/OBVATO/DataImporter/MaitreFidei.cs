/*
 * Flat record of one row tied to DossierID. It holds an amount, payer and reference text, bank,
 * type and office IDs, and a Historique flag. Statut and TypeTrans are plain ints, and no allowed
 * values are defined here.
 */
using System;

namespace OBVATO.DataImporter
{
    public class MaitreFidei
    {
        public int DossierID { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime DateTrans { get; set; }
        public string Descr { get; set; }
        public double Montant { get; set; }
        public string Payeur { get; set; }
        public string Reference { get; set; }
        public int BanqueID { get; set; }
        public int TypeFedeiID { get; set; }
        public int Statut { get; set; }
        public int TypeDepotID { get; set; }
        public int TypeTrans { get; set; }
        public int ChequeID { get; set; }
        public int NoEcritureGLID { get; set; }
        public Boolean Historique { get; set; }
        public int pBureauID { get; set; }
    }
}
