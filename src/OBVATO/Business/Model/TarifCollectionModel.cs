/*
 * Turns a fee collection into a list of fee row models. It wraps each fee in a row model and maps
 * each row back to its fee. New rows are stamped with the collection parent's id and class.
 * Validation runs the base checks first. If they pass, it groups rows by code and marks fixed,
 * alive fees with the same code and overlapping lifetimes with a duplicate warning.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class TarifCollectionModel : BusinessObjectCollectionModel<TarifCollectionItemModel, Fee>
    {
        protected FeeCollection FeeCollection
        {
            get { return m_SourceCollection as FeeCollection; }
        }

        public TarifCollectionModel(FeeCollection feeCollection)
            : base(feeCollection)
        {
            InitializeCollection();
        }

        #region Protected methods

        public override bool IsValid()
        {
            bool valid = base.IsValid();

            // The duplicate scan runs only when the base validation passed.
            if (valid)
            {
                valid = ValidateTarifs();
            }

            return valid;
        }

        private bool ValidateTarifs()
        {
            // Validate duplication of specific tarif
            List<IGrouping<string, TarifCollectionItemModel>> duplicateCodes = this.GroupBy(x => x.Code).ToList();
            foreach (IGrouping<string, TarifCollectionItemModel> codes in duplicateCodes)
            {
                // Only fixed-operation fees that are currently alive are considered for the
                // duplicate check.
                List<TarifCollectionItemModel> activeCodes = codes.Where(x => x.Operation == FeeOperation.Fixed && x.IsAlive()).ToList();
                IEnumerable<TarifCollectionItemModel> duplicateCodesList = BTLifeTimeBO.GetBOActiveAtSameTime(activeCodes).Cast<TarifCollectionItemModel>();
                // For example, if three fixed fees share code "A" and the lifetime check returns
                // two of them, both of those rows get the warning and the third does not.
                if (duplicateCodesList.Count() > 1)
                {
                    foreach (var codeModel in duplicateCodesList)
                    {
                        codeModel.SetCodeDuplicateFixWarning(ModelStrings.FeeEmpDuplicateError);
                    }
                }
            }

            // The warnings are set on the rows, but the return value is true, so IsValid returns
            // the base result.
            return true;
        }

        protected override TarifCollectionItemModel CreateItem(Fee sourceItem)
        {
            return new TarifCollectionItemModel(sourceItem);
        }

        protected override Fee GetSourceItem(TarifCollectionItemModel item)
        {
            return item.Tarif;
        }
        #endregion Protected methods

        public override string Name => ColumnStrings.Col_Fee;

        protected override void SetCollectionParent(TarifCollectionItemModel item)
        {
            // The fee is linked to its owner by copying the parent's Id and ClassId. Nothing is
            // stamped when the source is not a FeeCollection or has no parent.
            FeeCollection feeCollection = m_SourceCollection as FeeCollection;
            if (feeCollection != null)
            {
                BusinessObject parent = feeCollection.Parent;
                if (parent != null)
                {
                    Fee fee = item.Tarif;
                    fee.ObjectId = parent.Id;
                    fee.ObjectClassId = parent.ClassId;
                }
            }
        }
    }
}
