using OBVATO.Core.DTO.Stats;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous dossier du rapport "RpInvoicedActivityDetailed"
    /// Model pour afficher les activité d'un code dans le rapport détaillé des activitées facturée
    /// </summary>
    public class InvoicedActivityDetailed_Code : RPIADetailedBase, RPIADetailedSums
    {
        #region Constructors
        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="activities"></param>
        public InvoicedActivityDetailed_Code(List<RpInvoicedActivity> activities) : base(false, false, false)
        {
            // The list is kept by reference, so changes the caller makes to it later show in the
            // report but do not update the sums.
            Activities = activities;
            // Sums are computed once at construction; anything added to Activities afterwards is
            // not counted in them.
            RPIADetailedHelper.SetSums(activities, this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Code de l'activité
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Obtient ou défini la liste des activités
        /// </summary>
        public List<RpInvoicedActivity> Activities { get; set; }

        /// <summary>
        /// Obtient ou défini la somme du temps total (fa + nf)
        /// </summary>
        public decimal SumTime { get; set; }
        /// <summary>
        /// Obtient ou défini la somme des débours
        /// </summary>
        public decimal SumOutlay { get; set; }
        /// <summary>
        /// Obtient ou défini la somme des honoraire
        /// </summary>
        public decimal SumHonoraire { get; set; }

        #endregion
    }
}
