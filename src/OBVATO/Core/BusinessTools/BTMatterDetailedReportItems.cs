/*
 * Holds the rows of a detailed matter report for one matter number. The rows cover client,
 * responsible people, intervenors, court, dates, amounts, classification, notes and legal-system
 * values. BTMatterDetailedReportItems is a list of BTMatterDetailedReportItem rows. A caller fills
 * row i through SetRow, which reuses an existing row or appends a new one that already carries the
 * list's Number as its MatterNumber.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.BusinessTools
{
    public class BTMatterDetailedReportItems : List<BTMatterDetailedReportItem>
    {
        public BTMatterDetailedReportItems(string number)
        {
            Number = number;
        }

        /// <summary>
        /// Changing Number affects only rows created after the change, because existing rows keep
        /// the MatterNumber they were given.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// If i is at or beyond Count, the new row is appended at index Count, not at i. For
        /// example, with 2 rows, SetRow(5, …) creates row 2. A negative i passes the i &lt; Count
        /// test and makes the indexer throw ArgumentOutOfRangeException. A null init only ensures
        /// that the row exists.
        /// </summary>
        public void SetRow(int i, Action<BTMatterDetailedReportItem> init)
        {
            BTMatterDetailedReportItem row = null;
            if (i < Count)
            {
                row = this[i];
            }
            else
            {
                // Only MatterNumber is preset on a new row, so MatterId and every other field stay
                // at their defaults until init sets them.
                row = new BTMatterDetailedReportItem()
                {
                    MatterNumber = Number
                };
                Add(row);
            }
            if (init != null)
                init(row);
        }

        
    }

    public class BTMatterDetailedReportItem
    {
        public BTMatterDetailedReportItem()
        {
            
        }

        public int MatterId { get; set; }

        public string MatterNumber { get; set; }

        public string ClientNumber { get; set; }

        public string Office { get; set; }

        public string MatterType { get; set; }

        public string MatterState { get; set; }

        public string Description { get; set; }

        public int? ClientId { get; set; }

        public string ClientName { get; set; }

        public string ClientNoRef { get; set; }

        public int? ERDId { get; set; }

        public string ERDName { get; set; }

        public int? ERCId { get; set; }

        public string ERCName { get; set; }

        public int? InvoicedToId { get; set; }

        public string InvoicedToName { get; set; }

        public int? AttentionId { get; set; }

        public string AttentionName { get; set; }

        public int? EmployeeId { get; set; }

        public string EmployeeName { get; set; }

        public DateTime? OpenDate { get; set; }

        public DateTime? CloseDate { get; set; }

        public string Box { get; set; }

        public string Storage { get; set; }

        public int? IntervenorId { get; set; }

        public string IntervenorName { get; set; }

        public string IntervenorReferenceNumber { get; set; }

        public string IntervenorRole { get; set; }

        public int? IntervenorRelationId { get; set; }

        public string IntervenorRelationName { get; set; }

        public string IntervenorRelationRole { get; set; }

        public string CourtNumber { get; set; }

        public string CourtName { get; set; }

        public string EventLocation { get; set; }

        public DateTime? EventDate { get; set; }

        public string OtherValue { get; set; }

        public DateTime? OtherDate { get; set; }

        public decimal? RecoursAmount { get; set; }

        public decimal? SettlementAmount { get; set; }

        public decimal? RiskOfLoss { get; set; }

        public string ClassificationDef { get; set; }

        public string ClassificationValue { get; set; }

        public string NoteValue { get; set; }

        public DateTime? NoteDate { get; set; }

        public DateTime? LastActivityDate { get; set; }

        public string External { get; set; }

        public string Restricted { get; set; }
        public DateTime? LastUpdate { get; set; }

        public string CurrentLegalSystem { get; set; }
        public string InititalLegalSystem { get; set; }
        public string PriceMode { get; set; }

        public string ParentMatter { get; set; }
        public string ParentInstance { get; set; }

        public decimal? FixedPriceAmount { get; set; }
    }
}
