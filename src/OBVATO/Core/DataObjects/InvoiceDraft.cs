/*
 * An invoice draft keeps two foreign ids, MatterId and StatusId, each paired with a
 * LazyBusinessObject that holds the matching object for MatterRef or Status. Setting an id resets
 * its reference and raises a change for the object property. Setting the object goes through
 * SetObjectProperty instead. Amounts pass through AsAmount before they are stored. Initialize must
 * run before any reference property is used, because the lazy fields are created only there.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The draft of the next invoice of a matter (invoice batches): its date, its amounts, its
    /// content (InvoiceData) and its status, an item of the invoice draft statuses (draft,
    /// confirmed, rejected).
    /// </summary>
    public class InvoiceDraft : BusinessObject
    {
        private LazyBusinessObject<Matter> m_MatterRef;
        private LazyBusinessObject<ClassificationItem> m_Status;

        public InvoiceDraft(Context context = null) : base(context)
        {
        }

        public InvoiceDraft(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public InvoiceDraft(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // base.Initialize runs first. Each lazy reference is then bound to this object, to the
            // attribute that holds its id, and to the creator that builds the referenced object.
            m_MatterRef = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, InvoiceDraftAttributes.MatterId, false, Context);
            m_Status = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, InvoiceDraftAttributes.StatusId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAInvoiceDraft(Context.Storage);
        }

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[InvoiceDraftAttributes.MatterId]); }
            set
            {
                // Only when SetAttribute reports a change is the held Matter reset and MatterRef
                // announced, so writing the same id keeps the object already resolved.
                if (SetAttribute(InvoiceDraftAttributes.MatterId, value))
                {
                    m_MatterRef.Reset();
                    NotifyPropertyChanged(nameof(MatterRef));
                }
            }
        }

        public Matter MatterRef
        {
            get { return m_MatterRef.Value; }
            set { SetObjectProperty(nameof(MatterRef), m_MatterRef, value); }
        }

        public DateTime? InvoiceDate
        {
            // The as cast gives null when no date is stored or when the value is not a DateTime.
            get { return Attributes[InvoiceDraftAttributes.InvoiceDate] as DateTime?; }
            set { SetNullableAttribute(InvoiceDraftAttributes.InvoiceDate, value); }
        }

        public decimal Amount
        {
            get { return Convert.ToDecimal(Attributes[InvoiceDraftAttributes.Amount]); }
            // AsAmount applies only on write; on read, Convert.ToDecimal turns a missing value
            // into 0.
            set { SetAttribute(InvoiceDraftAttributes.Amount, value.AsAmount()); }
        }

        /// <summary>
        /// The amount before taxes.
        /// </summary>
        public decimal SubTotal
        {
            get { return Convert.ToDecimal(Attributes[InvoiceDraftAttributes.SubTotal]); }
            set { SetAttribute(InvoiceDraftAttributes.SubTotal, value.AsAmount()); }
        }

        public decimal Total
        {
            get { return Convert.ToDecimal(Attributes[InvoiceDraftAttributes.Total]); }
            set { SetAttribute(InvoiceDraftAttributes.Total, value.AsAmount()); }
        }

        /// <summary>
        /// The content of the draft, as the invoice batch wrote it.
        /// </summary>
        public string InvoiceData
        {
            get { return Attributes[InvoiceDraftAttributes.InvoiceData] as string; }
            set { SetAttribute(InvoiceDraftAttributes.InvoiceData, value); }
        }

        public int? StatusId
        {
            get { return Attributes[InvoiceDraftAttributes.StatusId] as int?; }
            set
            {
                // Same pattern as MatterId: a changed StatusId resets the status reference and
                // raises Status, while an unchanged one keeps the resolved item.
                if (SetNullableAttribute(InvoiceDraftAttributes.StatusId, value))
                {
                    m_Status.Reset();
                    NotifyPropertyChanged(nameof(Status));
                }
            }
        }

        public ClassificationItem Status
        {
            get { return m_Status.Value; }
            set { SetObjectProperty(nameof(Status), m_Status, value); }
        }
    }
}
