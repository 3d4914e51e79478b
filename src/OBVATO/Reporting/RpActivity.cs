/*
 * Holds one activity's data for a report as settable properties: matter and client, planning, date
 * range, code and status, location, billing and tax flags, amount, quantity, notes and recipients.
 * ToActors is created empty on first read. CourtNumber and Lawyers are read through the internal
 * CourtInfo, which must be assigned before either of them is read.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Activity synthesis for the report
    /// </summary>
    public class RpActivity
    {
        public string Id { get; set; }
        public string MatterId { get; set; }
        public string MatterRef { get; set; }
        public string MatterNumber { get; set; }
        public string MatterDescription { get; set; }
        public string ClientName { get; set; }
        public string PlanningId { get; set; }
        public string PlanningRef { get; set; }
        public DateTime? PlanningReferenceDate { get; set; }

        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string Code { get; set; }
        public int CodeTypeSystemId { get; set; }
        public string Description { get; set; }
        public string Statut { get; set; }
        public double Duration { get; set; }

        public string Location { get; set; }
        public string LocationAddress { get; set; }
        public string LocationAddressMulti { get; set; }
        public string LocationActor { get; set; }

        public bool IsFee { get; set; }
        public bool Invoicable { get; set; }
        public bool Taxable { get; set; }
        public bool TaxablePST { get; set; }
        public bool TaxableGST { get; set; }
        public bool Invoiced { get; set; }
        public DateTime? InvoiceDate { get; set; }

        public decimal Amount { get; set; }
        public decimal Qte { get; set; }

        public RpActorCardRowCollection Notes { get; set; }

        /// <summary>
        /// Backing field for ToActors; it stays null until the getter first runs or a value is
        /// assigned.
        /// </summary>
        RpActorCollection m_ToActors;
        public RpActorCollection ToActors
        {
            // Creates an empty collection on first read, so callers can add to ToActors without a
            // null check. Assigning null makes the next read create a fresh empty collection.
            get
            {
                if (m_ToActors == null)
                    m_ToActors = new RpActorCollection();
                return m_ToActors;
            }

            set
            {
                if (m_ToActors != value)
                {
                    m_ToActors = value;
                }
            }
        }
        /// <summary>
        /// CourtNumber and Lawyers dereference this without a null check, so reading either before
        /// CourtInfo is set throws NullReferenceException. Lawyers hands back CourtInfo's own list.
        /// </summary>
        internal RpMatterCourtInfo CourtInfo { get; set; }
        public string CourtNumber { get { return CourtInfo.CourtNumber; } }
        public List<RpLawyerItem> Lawyers { get { return CourtInfo.Lawyers; } }
    }
}
