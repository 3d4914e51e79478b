using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of an outlay imported from an outside system (same id and the same
    /// fields), which the list of the outlays to convert reads. The searched texts are the matter
    /// number, the code and the description.
    /// </summary>
    public class IndexedExternalOutlay : IndexedObject<ExternalOutlay>
    {
        private const int c_NumberOfPredeterminedColumns = 3;

        public IndexedExternalOutlay(Context context = null)
            : this(0, context)
        {
        }

        public IndexedExternalOutlay(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedExternalOutlay(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedExternalOutlay(Context.Storage);
        }

        protected override IBusinessObjectCreator<ExternalOutlay> InstanceCreator
        {
            get { return Singleton<ExternalOutlayCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the outlay and saves it; a deleted outlay removes its entry.
        /// </summary>
        public override void SyncFrom(ExternalOutlay outlay)
        {
            if (outlay.IsDeleted)
            {
                if (outlay.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = outlay.Id;
            ActivityId = outlay.ActivityId;
            MatterNumber = outlay.MatterNumber;
            ExternalId = outlay.ExternalId;
            ActivityCode = outlay.ActivityCode;
            ActivityDescription = outlay.ActivityDescription;
            OccurredOn = outlay.OccurredOn;
            Quantity = outlay.Quantity;
            Price = outlay.Price;
            Amount = outlay.Amount;
            Note = outlay.Note;
            Source = outlay.Source;
            MatterId = outlay.MatterId;
            Inactive = outlay.Inactive;
            ActorId = outlay.ActorId;

            AddToSearchParts(MatterNumber, true);
            AddToSearchParts(ActivityCode, true);
            AddToSearchParts(ActivityDescription, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        /// <summary>
        /// The activity the outlay became (null while it is not converted).
        /// </summary>
        public int? ActivityId
        {
            get { return Attributes[IndexedExternalOutlayAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedExternalOutlayAttributes.ActivityId, value); }
        }

        /// <summary>
        /// The number of the matter as the outside system gives it.
        /// </summary>
        public string MatterNumber
        {
            get { return Attributes[IndexedExternalOutlayAttributes.MatterNumber] as string; }
            set { SetAttribute(IndexedExternalOutlayAttributes.MatterNumber, value); }
        }

        /// <summary>
        /// The id of the outlay in the outside system.
        /// </summary>
        public string ExternalId
        {
            get { return Attributes[IndexedExternalOutlayAttributes.ExternalId] as string; }
            set { SetAttribute(IndexedExternalOutlayAttributes.ExternalId, value); }
        }

        /// <summary>
        /// The code of the kind of activity (outlay) in the program.
        /// </summary>
        public string ActivityCode
        {
            get { return Attributes[IndexedExternalOutlayAttributes.ActivityCode] as string; }
            set { SetAttribute(IndexedExternalOutlayAttributes.ActivityCode, value); }
        }

        public string ActivityDescription
        {
            get { return Attributes[IndexedExternalOutlayAttributes.ActivityDescription] as string; }
            set { SetAttribute(IndexedExternalOutlayAttributes.ActivityDescription, value); }
        }

        public DateTime? OccurredOn
        {
            get { return Attributes[IndexedExternalOutlayAttributes.OccurredOn].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedExternalOutlayAttributes.OccurredOn, value); }
        }

        public decimal Quantity
        {
            get { return Attributes[IndexedExternalOutlayAttributes.Quantity].CastTo<decimal>(); }
            set { SetAttribute(IndexedExternalOutlayAttributes.Quantity, value); }
        }

        public decimal Price
        {
            get { return Attributes[IndexedExternalOutlayAttributes.Price].CastTo<decimal>(); }
            set { SetAttribute(IndexedExternalOutlayAttributes.Price, value); }
        }

        public decimal Amount
        {
            get { return Attributes[IndexedExternalOutlayAttributes.Amount].CastTo<decimal>(); }
            set { SetAttribute(IndexedExternalOutlayAttributes.Amount, value); }
        }

        public string Note
        {
            get { return Attributes[IndexedExternalOutlayAttributes.Note] as string; }
            set { SetAttribute(IndexedExternalOutlayAttributes.Note, value); }
        }

        /// <summary>
        /// The outside system the outlay comes from.
        /// </summary>
        public string Source
        {
            get { return Attributes[IndexedExternalOutlayAttributes.Source] as string; }
            set { SetAttribute(IndexedExternalOutlayAttributes.Source, value); }
        }

        /// <summary>
        /// The matter found for MatterNumber (0: none).
        /// </summary>
        public int MatterId
        {
            get { return Attributes[IndexedExternalOutlayAttributes.MatterId].CastTo<int?>() ?? 0; }
            set { SetNullableAttribute(IndexedExternalOutlayAttributes.MatterId, value == 0 ? (int?)null : value); }
        }

        /// <summary>
        /// The outlay is set aside (not to be converted).
        /// </summary>
        public bool Inactive
        {
            get { return Attributes[IndexedExternalOutlayAttributes.Inactive].CastTo<bool>(); }
            set { SetAttribute(IndexedExternalOutlayAttributes.Inactive, value); }
        }

        /// <summary>
        /// The actor (employee) the outlay is for.
        /// </summary>
        public int? ActorId
        {
            get { return Attributes[IndexedExternalOutlayAttributes.ActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedExternalOutlayAttributes.ActorId, value); }
        }

        #endregion
    }
}
