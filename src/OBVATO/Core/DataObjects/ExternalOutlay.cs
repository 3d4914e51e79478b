using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An outlay imported from an outside system (a photocopier, a courier...), waiting to be turned into an activity of its matter: its matter number, code, date, quantity, price and amount.
    /// </summary>
    public class ExternalOutlay : BusinessObject
    {
        public ExternalOutlay(Context context = null) : base(context)
        {
        }

        public ExternalOutlay(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ExternalOutlay(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAExternalOutlay(Context.Storage);
        }

        /// <summary>
        /// The external outlay lists read the search index: its entry follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
                SyncIndex();
            return saved;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the external outlay in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            new IndexSynchro<ExternalOutlay>(Context, Singleton<ExternalOutlayCreator>.Instance, Singleton<IndexedExternalOutlayCreator>.Instance).Sync(this);
        }

        public override string ToString()
        {
            return ActivityCode + " " + ActivityDescription;
        }

        #region Properties

        /// <summary>
        /// The activity the outlay became (null while it is not converted).
        /// </summary>
        public int? ActivityId
        {
            get { return Attributes[ExternalOutlayAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalOutlayAttributes.ActivityId, value); }
        }

        /// <summary>
        /// The number of the matter as the outside system gives it.
        /// </summary>
        public string MatterNumber
        {
            get { return Attributes[ExternalOutlayAttributes.MatterNumber] as string; }
            set { SetAttribute(ExternalOutlayAttributes.MatterNumber, value); }
        }

        /// <summary>
        /// The id of the outlay in the outside system.
        /// </summary>
        public string ExternalId
        {
            get { return Attributes[ExternalOutlayAttributes.ExternalId] as string; }
            set { SetAttribute(ExternalOutlayAttributes.ExternalId, value); }
        }

        /// <summary>
        /// The code of the kind of activity (outlay) in the program.
        /// </summary>
        public string ActivityCode
        {
            get { return Attributes[ExternalOutlayAttributes.ActivityCode] as string; }
            set { SetAttribute(ExternalOutlayAttributes.ActivityCode, value); }
        }

        public string ActivityDescription
        {
            get { return Attributes[ExternalOutlayAttributes.ActivityDescription] as string; }
            set { SetAttribute(ExternalOutlayAttributes.ActivityDescription, value); }
        }

        public DateTime? OccurredOn
        {
            get { return Attributes[ExternalOutlayAttributes.OccurredOn].CastTo<DateTime?>(); }
            set { SetNullableAttribute(ExternalOutlayAttributes.OccurredOn, value); }
        }

        public decimal Quantity
        {
            get { return Attributes[ExternalOutlayAttributes.Quantity].CastTo<decimal>(); }
            set { SetAttribute(ExternalOutlayAttributes.Quantity, value); }
        }

        public decimal Price
        {
            get { return Attributes[ExternalOutlayAttributes.Price].CastTo<decimal>(); }
            set { SetAttribute(ExternalOutlayAttributes.Price, value); }
        }

        public decimal Amount
        {
            get { return Attributes[ExternalOutlayAttributes.Amount].CastTo<decimal>(); }
            set { SetAttribute(ExternalOutlayAttributes.Amount, value); }
        }

        public string Note
        {
            get { return Attributes[ExternalOutlayAttributes.Note] as string; }
            set { SetAttribute(ExternalOutlayAttributes.Note, value); }
        }

        /// <summary>
        /// The outside system the outlay comes from.
        /// </summary>
        public string Source
        {
            get { return Attributes[ExternalOutlayAttributes.Source] as string; }
            set { SetAttribute(ExternalOutlayAttributes.Source, value); }
        }

        /// <summary>
        /// The matter found for MatterNumber; 0 (stored as no value) while none is found.
        /// </summary>
        public int MatterId
        {
            get { return Attributes[ExternalOutlayAttributes.MatterId].CastTo<int?>() ?? 0; }
            set { SetNullableAttribute(ExternalOutlayAttributes.MatterId, value == 0 ? (int?)null : value); }
        }

        /// <summary>
        /// The outlay is set aside (not to be converted).
        /// </summary>
        public bool Inactive
        {
            get { return Attributes[ExternalOutlayAttributes.Inactive].CastTo<bool>(); }
            set { SetAttribute(ExternalOutlayAttributes.Inactive, value); }
        }

        /// <summary>
        /// The actor (employee) the outlay is for.
        /// </summary>
        public int? ActorId
        {
            get { return Attributes[ExternalOutlayAttributes.ActorId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalOutlayAttributes.ActorId, value); }
        }

        #endregion
    }
}
