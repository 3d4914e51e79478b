/*
 * Flat record of one row tied to DossierID. It holds amounts, tax figures, an item count with a
 * unit price, dates, and office and department IDs. With no access modifier it is internal to its
 * assembly, while every other record in this namespace is public.
 */
using System;

namespace OBVATO.DataImporter
{
    class MaitreDNF
    {
        public int DossierID { get; set; }
        /// <summary>
        /// DateTrans, DateFacture and DateComptabilisation are non-nullable, so unset values read
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime DateTrans { get; set; }
        public string Descr { get; set; }
        public double Montant { get; set; }
        public Boolean Statut { get; set; }
        public int CodeDebourseID { get; set; }
        public double IntrantTPS { get; set; }
        public double IntrantTVQ { get; set; }
        public double TPS { get; set; }
        public double TVQ { get; set; }
        public int TaxeID { get; set; }
        public int CodeGLID { get; set; }
        public int NoEcritureGLID { get; set; }
        /// <summary>
        /// Montant, MontantFacture, MntAPayer, NbItem and PrixUnitaire are set independently, and
        /// no relation among them is enforced here.
        /// </summary>
        public double MntAPayer { get; set; }
        public DateTime DateFacture { get; set; }
        public double NbItem { get; set; }
        public int Source { get; set; }
        public Boolean Taxable { get; set; }
        public int UsagerID { get; set; }
        public double PrixUnitaire { get; set; }
        /// <summary>
        /// Office and department are stored twice, once for the Dossier and once for this row, so
        /// the two pairs can differ.
        /// </summary>
        public int BureauDossierID { get; set; }
        public int DepartmentDossierID { get; set; }
        public int BureauDNFID { get; set; }
        public int DepartmentDNFID { get; set; }
        public DateTime DateComptabilisation { get; set; }

        public int pAvocatID { get; set; }
        public double MontantFacture { get; set; }
    }
}
