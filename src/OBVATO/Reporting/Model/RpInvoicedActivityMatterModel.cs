/*
 * Wraps rows grouped by matter and exposes the matter's details, all read from the first row, so
 * empty data throws InvalidOperationException.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting.Model
{
    public class RpInvoicedActivityMatterModel : RpInvoicedActivityBaseModel
    {
        public RpInvoicedActivityMatterModel(IEnumerable<RpInvoicedActivity> data) : base(data)
        {
        }

        /// <summary>
        /// Always a single-element array, unlike the employee models, which list one matter per
        /// row.
        /// </summary>
        public override IEnumerable<int> MatterIds => new int[] { MatterId };
        public override int UniqueId => MatterId;

        public int MatterId => Data.First().MatterMatterId;

        public string MatterNumber => Data.First().MatterMatterNumber;

        public string MatterPriceMode => Data.First().MatterPriceMode;

        public string ClientName => Data.First().MatterClientName;

        public string MatterDescription => Data.First().MatterMatterDescription;

        public string MatterType => Data.First().MatterMatterType;

        public System.DateTime? MatterEndDate => Data.First().MatterEndDate;

        public int ERDId => Data.First().MatterERDId;

        public string ERDName => Data.First().MatterERDName;

        public int ERCId => Data.First().MatterERCId;

        public string ERCName => Data.First().MatterERCName;

        /// <summary>
        /// Not derived from Data; it stays null until a caller sets it.
        /// </summary>
        public int[] ClassificationIds { get; set; }

        public int InfoBureauId => Data.First().InfoBureauId;
        public string InfoBureauIdentifiant => Data.First().InfoBureauIdentifiant;
    }
}
