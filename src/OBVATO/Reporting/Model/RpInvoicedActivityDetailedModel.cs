/*
 * Wraps the rows for one invoiced activity and exposes that activity's details for a detailed
 * listing. Every property reads Data.First(), so empty data throws InvalidOperationException, and
 * any later rows are never read. UniqueId is the activity's own Id.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting.Model
{
   public class RpInvoicedActivityDetailedModel : RpInvoicedActivityBaseModel
    {
        public RpInvoicedActivityDetailedModel(IEnumerable<RpInvoicedActivity> data) : base(data)
        {
        }

        public override int UniqueId => ActivityId;
        public int ActivityId => Data.First().Id;

        public string EmployeName => Data.First().ActorFullName;

        /// <summary>
        /// Three separate dates come from the row: the activity start, the invoice transaction date
        /// and the time-entry date. Any of them may be null.
        /// </summary>
        public System.DateTime? ActivityStartDate => Data.First().FromDate;

        public System.DateTime? InvoiceActivityStartDate => Data.First().InvoiceTransDate;

        public System.DateTime? TECActivityDate => Data.First().TecDate;

        public string MatterNumber => Data.First().MatterMatterNumber;
        public string ActivityDescription => Data.First().Description;

        public string ClientName => Data.First().MatterClientName;

        public string MatterDescription => Data.First().MatterMatterDescription;

        public decimal? FeeRate => Data.First().FeeRate;

        public string FeeCode => Data.First().FeeCode;

        public string MatterType => Data.First().MatterMatterType;

        public int MatterTypeId => Data.First().MatterMatterTypeId;

        public string ERDName => Data.First().MatterERDName;

        public string ERCName => Data.First().MatterERCName;

        public bool IsOutlay => Data.First().IsOutlay;

        public bool IsJudicial => Data.First().IsJudicial;

        public bool IsFacturable => Data.First().IsFacturable;

        /// <summary>
        /// Invoice status is derived rather than stored: an InvoiceId of 0 or below counts as not
        /// invoiced.
        /// </summary>
        public bool IsInvoiced => Data.First().InvoiceId > 0;

        public bool IsCompleted => Data.First().IsCompleted;

        public string ActivityCode => Data.First().Code;

        public string PriceMode => Data.First().PriceMode;

        public string TaxGroup => Data.First().TaxGroup;

        public List<string> Assignees => Data.First().Assignees;

        public int? ActivityState => Data.First().ActivityState;

        public string Color => Data.First().Color;

        public int InfoBureauId => Data.First().InfoBureauId;
        public string InfoBureauIdentifiant => Data.First().InfoBureauIdentifiant;
    }
}
