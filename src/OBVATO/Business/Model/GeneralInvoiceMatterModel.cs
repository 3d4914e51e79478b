/*
 * Business model for a general invoice matter that groups child matters. After the base save
 * succeeds, the trust subledger transactions of the child matters are passed, together with this
 * matter's id, to BatchUpdateMatterIds. An extra validation rule checks the children. A new matter
 * with children from another info bureau is an error; otherwise, new children or edited children
 * produce a warning.
 */
using OBVATO.Business.Model.ValidationManagers;
using OBVATO.Classes;
using OBVATO.Classes.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Licensing;
using OBVATO.Utilities;
using System;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class GeneralInvoiceMatterModel : MatterManagerModel
    {
        public GeneralInvoiceMatterModel(Matter matter) : base(matter)
        {
        }

        public override bool IsValid()
        {
            bool isValid = base.IsValid();

            return isValid;
        }

        public override Status Save()
        {
            Status status = base.Save();

            // The subledger step runs only when the base save returned Ok.
            if (status != Status.Ok)
                return status;

            // Balance any subledger transactions
            int[] matterIds = this.Matter.Childs.Select(x => x.Id).ToArray();

            // Skipped when there are no children, so no query runs with an empty id list.
            if (matterIds.Any())
            {
                var trustTransactions = new SubLedgerTransactionCollection(Context);
                var criteria = new Criteria();

                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, (int[])matterIds, Criterion.Operators.In));
                // Loads only transactions whose matter is one of the children and whose type is in
                // BTSubLedgerTransaction.TrustTransactionTypes.
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransactionTypeId, BTSubLedgerTransaction.TrustTransactionTypes, Criterion.Operators.Contains));
                trustTransactions.Load(criteria);

                if (trustTransactions.Any())
                {
                    trustTransactions.BatchUpdateMatterIds(matterIds,Matter.Id);
                }
            }
            return status;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Registered under the key ChildMatters, in addition to the base rules.
            this.ValidationManager.Register("ChildMatters", new ValidationRuleMethod(ValidateChilds));
        }

        private void ValidateChilds(ValidationResult result)
        {
            if (this.IsNew && this.Matter.Childs.Any())
            {
                // For a new matter in bureau 3 with children in bureaus 3 and 5, the child in
                // bureau 5 is listed by number, and the method returns before the warning check.
                var issues = this.Matter.Childs.Where(x => x.InfoBureauId != this.Matter.InfoBureauId);
                if (issues.Any())
                {
                    string numbers = string.Join(", ", issues.Select(x => x.Number));
                    result.ErrorMessage = string.Format(ModelStrings.ErrGeneralMatterSubOffice, numbers);
                    return;
                }
            }
            // && binds tighter than ||, so this warns when a new matter has any child or an
            // existing matter has a dirty child. ErrorLevel marks the message as a warning rather
            // than an error.
            if (this.IsNew && this.Matter.Childs.Any() || !this.IsNew && this.Matter.Childs.Any(x => x.IsDirty))
            {
                result.ErrorMessage = CoreStrings.WarnGeneralInvoiceSubMatter;
                result.ErrorLevel = (int)ValidationErrorLevel.Warning;
            }
        }
    }
}
