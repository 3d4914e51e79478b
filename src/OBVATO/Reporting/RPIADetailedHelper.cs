using OBVATO.Core.DataObjects;
using OBVATO.Core.DTO.Stats;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Helper pour le report d'Activités facturées détaillées
    /// </summary>
    public static class RPIADetailedHelper
    {
        /// <summary>
        /// Retourne la somme des temps (fa/nf) (debours non compris)
        /// </summary>
        /// <param name="activities">Liste d'activitées</param>
        /// <returns>La somme des temps pour les activitées</returns>
        public static decimal GetSumTime(IEnumerable<RpInvoicedActivity> activities)
        {
            // Outlay rows are excluded because their value is an amount, not hours. Example: 1.5
            // PB + 0 FO + 0.25 HO + 0.5 NF gives 2.25.
            return activities.Where(x => x.IsOutlay == false)
                     .Sum(x => x.Hour_FA_PB + x.Hour_FA_FO + x.Hour_FA_HO + x.Hour_NT_NF);
        }

        /// <summary>
        /// Retourne la somme des debours des activitées
        /// </summary>
        /// <param name="activities">Liste d'activitées</param>
        /// <returns>La somme des montant des débours du rpActivitées</returns>
        public static decimal GetSumOutlay(IEnumerable<RpInvoicedActivity> activities)
        {
            // Only outlay rows count here, so a non-outlay row with a Mnt_Outlay value is ignored.
            return activities.Where(x => x.IsOutlay == true).Sum(x => x.Mnt_Outlay);
        }

        /// <summary>
        /// Retourne la somme des montant (temps) des activités
        /// </summary>
        /// <param name="activities">Liste des activitées</param>
        /// <returns>Montant totale de temps des activitées</returns>
        public static decimal GetSumHonoraire(IEnumerable<RpInvoicedActivity> activities)
        {
            // Fee amounts from billed and non-billed work are added together; outlay rows are left
            // to GetSumOutlay so nothing is counted twice.
            return activities.Where(x => x.IsOutlay == false).Sum(x => x.Mnt_FA_PB + x.Mnt_FA_FO + x.Mnt_FA_HO + x.Mnt_NF_NF);
        }


        /// <summary>
        /// Positionne les sont des temps, montant et débours pour les activitées fourni dans l'interface fourni
        /// </summary>
        /// <param name="activities">Liste des activitées pour le calcul</param>
        /// <param name="sums">Interface à modifier</param>
        public static void SetSums(IEnumerable<RpInvoicedActivity> activities, RPIADetailedSums sums)
        {
            // These sums come from RPIASummaryHelper and not from the GetSum methods of this
            // class, so changing those methods does not change the detailed totals.
            sums.SumTime = RPIASummaryHelper.GetSumTime(activities);
            sums.SumHonoraire = RPIASummaryHelper.GetSumHonorary(activities);
            sums.SumOutlay = RPIASummaryHelper.GetSumOutlay(activities);
        }
    }
}
