/*
 * Flat record linking AvocatID and DossierID to a date, an activity, hours, rates and an amount.
 * It also keeps office and department IDs for both the dossier and the AvocatID side.
 */
using System;

namespace OBVATO.DataImporter
{
    public class MaitreTEC
    {
        public int AvocatID { get; set; }
        public int DossierID { get; set; }
        public DateTime DateTrans { get; set; }
        public int ActiviteID { get; set; }
        /// <summary>
        /// HeuresInscrites and HeuresInitiales are separate, as are TauxHoraireCalc and
        /// TauxHoraire. Montant is stored rather than computed from them, so nothing here keeps
        /// them consistent.
        /// </summary>
        public double HeuresInscrites { get; set; }
        public double TauxHoraireCalc { get; set; }
        public double TauxHoraire { get; set; }
        public string Descr { get; set; }
        public Boolean Statut { get; set; }
        public Boolean Taxable { get; set; }
        /// <summary>
        /// DateFacture and DateComptabilisation are non-nullable, so unset values read as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DateFacture { get; set; }
        public double Montant { get; set; }
        public int UsagerID { get; set; }
        public double HeuresInitiales { get; set; }
        public int Source { get; set; }
        public int BureauDossierID { get; set; }
        public int DepartmentDossierID { get; set; }
        public int BureauAvocatID { get; set; }
        public int DepartmentAvocatID { get; set; }
        public DateTime DateComptabilisation { get; set; }
    }
}
