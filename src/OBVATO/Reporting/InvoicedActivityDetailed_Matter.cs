using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DTO.Stats;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Model d'un dossier avec les activités facturées à afficher
    /// dans le rapport détaillé des activités facturées
    /// </summary>
    public class InvoicedActivityDetailed_Matter : RPIADetailedBase, RPIADetailedSums
    {
        #region Constructors

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="activities"></param>
        public InvoicedActivityDetailed_Matter(List<RpInvoicedActivity> activities, bool hasCodeRef = false) : base(false, false, hasCodeRef)
        {
            
            // Codes is never set before this point, so the check always creates a new list; it
            // keeps the constructor from appending to a list a derived type might have filled.
            if (this.Codes == null) this.Codes = new List<InvoicedActivityDetailed_Code>();

            // Without a code reference, all activities go into one group whose Code is null, so
            // the report shows no code heading for that group.
            if (!this.HasCodeRef)            
                this.Codes.Add(new InvoicedActivityDetailed_Code(activities) { Code = null });
            else
            {
                // First() throws on an empty list, so with hasCodeRef every activity list passed
                // in must hold at least one item; the group takes the code of its first activity
                // and assumes the rest share it.
                InvoicedActivityDetailed_Code tempCode = new InvoicedActivityDetailed_Code(activities) { Code = activities.First().Code };
                // The Code constructor has already set these sums from the same list, so this call
                // recomputes identical values.
                RPIADetailedHelper.SetSums(activities, tempCode);
                this.Codes.Add(tempCode);
            }             
        }

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        public InvoicedActivityDetailed_Matter() : base(false,false,false)
        {           
        }

        #endregion

        #region Properties
        /// <summary>
        /// Obtient ou défini le dossier
        /// </summary>
        public RpMatterInfos Matter { get; set; }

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

        /// <summary>
        /// Obtient ou défini les activitée facturée par code
        /// </summary>
        public List<InvoicedActivityDetailed_Code> Codes { get; set; }

        #endregion

    }
}
