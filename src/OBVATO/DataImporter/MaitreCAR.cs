/*
 * Flat record of one transaction row keyed by DossierID. It carries amounts, two tax figures, a
 * currency ID with its exchange rate and several int references, with no logic or validation.
 */
using System;

namespace OBVATO.DataImporter
{
    public class MaitreCAR
    {
        public int DossierID { get; set; }
        public string NoFacture { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DateTrans { get; set; }
        public int TypeTrans { get; set; }
        public double Honoraires { get; set; }
        public double Debourses { get; set; }
        public double TPS { get; set; }
        public double TVQ { get; set; }
        public int NoEcritureGLID { get; set; }
        public Boolean Historique { get; set; }
        public int AvocatResponsableID { get; set; }
        public int InfoFactureID { get; set; }
        public int pDeviseID { get; set; }
        public double TauxChange { get; set; }
        public double TotalDevE { get; set; }

    }
}
