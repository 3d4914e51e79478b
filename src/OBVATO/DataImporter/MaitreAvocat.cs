/*
 * Plain mutable record of auto-properties; it holds values and runs no logic or validation.
 */
using System;

namespace OBVATO.DataImporter
{
    public class MaitreAvocat
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Nom { get; set; }
        public string Initiales { get; set; }
        public double TauxHoraire { get; set; }
        public string Telephone { get; set; }
        /// <summary>
        /// Nullable, so a missing date stays null instead of falling back to DateTime.MinValue.
        /// </summary>
        public DateTime? DateBarreau { get; set; }
        public Boolean Actif { get; set; }
        public string AdresseEmail { get; set; }
        public int pUsagerCorrespondantID { get; set; }

        /// <summary>
        /// Held as a whole MaitreTypeAvocat object, unlike the other links here, which are plain
        /// int IDs; it is null until set.
        /// </summary>
        public MaitreTypeAvocat TypeAvo { get; set; }
    }
}
