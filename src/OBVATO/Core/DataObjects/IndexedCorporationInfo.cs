using System;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a corporation (table indexed_data.corporation_info, same id): its
    /// actor, address for service, financial year end, legal form and legal systems (ids of their
    /// strings). The actor's name, dates and city and the names of the legal form and systems are
    /// read through the joins of DAIndexedCorporationInfo (the table has no search columns).
    /// </summary>
    public class IndexedCorporationInfo : IndexedObject<CorporationInfo>
    {
        private const int c_NumberOfPredeterminedColumns = 0;

        public IndexedCorporationInfo(Context context = null)
            : this(0, context)
        {
        }

        public IndexedCorporationInfo(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedCorporationInfo(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedCorporationInfo(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
        }

        protected override IBusinessObjectCreator<CorporationInfo> InstanceCreator
        {
            get { return Singleton<CorporationInfoCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the corporation and saves it; a deleted corporation
        /// removes its entry.
        /// </summary>
        public override void SyncFrom(CorporationInfo corporation)
        {
            if (corporation.IsDeleted)
            {
                if (corporation.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = corporation.Id;
            ActorId = corporation.ActorId;
            Address = corporation.AddressForServiceId > 0 && corporation.AddressForService != null ? corporation.AddressForService.ToString() : null;
            FinancialYearEnd = corporation.FinancialYearEnd;
            LegalFormId = corporation.LegalFormLSId;
            IntialLegalSystemId = corporation.Attributes[CorporationInfoAttributes.InitialRegime].CastTo<int?>();
            CurrentLegalSystemId = corporation.Attributes[CorporationInfoAttributes.CurrentRegime].CastTo<int?>();

            Save();
        }

        #region Properties

        public int ActorId
        {
            get { return Attributes[IndexedCorporationInfoAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(IndexedCorporationInfoAttributes.ActorId, value); }
        }

        public string Address
        {
            get { return Attributes[IndexedCorporationInfoAttributes.Address] as string; }
            set { SetAttribute(IndexedCorporationInfoAttributes.Address, value); }
        }

        public DateTime? FinancialYearEnd
        {
            get { return Attributes[IndexedCorporationInfoAttributes.FinancialYearEnd].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedCorporationInfoAttributes.FinancialYearEnd, value); }
        }

        public int? LegalFormId
        {
            get { return Attributes[IndexedCorporationInfoAttributes.LegalFormId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedCorporationInfoAttributes.LegalFormId, value); }
        }

        public int? IntialLegalSystemId
        {
            get { return Attributes[IndexedCorporationInfoAttributes.IntialLegalSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedCorporationInfoAttributes.IntialLegalSystemId, value); }
        }

        public int? CurrentLegalSystemId
        {
            get { return Attributes[IndexedCorporationInfoAttributes.CurrentLegalSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedCorporationInfoAttributes.CurrentLegalSystemId, value); }
        }

        #endregion
    }
}
