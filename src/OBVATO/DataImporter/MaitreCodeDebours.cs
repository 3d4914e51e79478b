/*
 * Flat code-table record shaped like MaitreCodeActivity. It adds tax, ledger and grouping
 * references as int IDs, a unit cost and two bool flags, and holds data only.
 */
using System;

namespace OBVATO.DataImporter
{
    public class MaitreCodeDebours
    {
        public string Code { get; set; }
        public string Descr { get; set; }
        public string DescrA { get; set; }
        public int CodeTaxeID { get; set; }
        public int CodeGLID { get; set; }
        /// <summary>
        /// A double with no range check, so zero or negative costs are accepted.
        /// </summary>
        public double CoutUnitaire { get; set; }
        public Boolean TypeJudiciaire { get; set; }
        public int CodeGLDepenseID { get; set; }
        public Boolean Actif { get; set; }
        public int RegrouperSousCodeDebourseID { get; set; }
        public bool RegrouperSurFact { get; set; }
    }
}
