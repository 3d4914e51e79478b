using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_10 : Schema
    {
        #region Constructors
        public LedgerSchema_1_10()
                : base("ledger")
        {
            this.AddParent("LedgerSchema_1_9");
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gets an instance of the DataAccess for this schema.
        /// </summary>
        /// <param name="storage">The storage to use to get the instance.</param>
        /// <returns>An instance of the DataAccess</returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_10(storage);
        }

        /// <summary>
        /// Takes the necessary actions to upgrade the schema.
        /// </summary>
        /// <param name="storage">The storage in which to perform the upgrade.</param>
        /// <param name="progress">Used to report the progresss.</param>
        /// <returns>A Status indicating if the upgrade was successful.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var status = Status.Success;

            var context = new Context
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration,
            };

            var collection = new SubLedgerTransactionCollection(context);

            var criteria = new Criteria();
            criteria.Add(
                new Criterion(
                    LedgerEntity.SubLedgerTransaction,
                    SubLedgerTransactionAttributes.TransType,
                    SubLedgerTransactionType.TrustWithdraw, Criterion.Operators.Equal),
                 Criteria.LogicalOperartors.And);
            criteria.Add(
                new Criterion(
                    LedgerEntity.SubLedgerTransaction,
                    SubLedgerTransactionAttributes.IsCanceled,
                    false, Criterion.Operators.Equal),
                 Criteria.LogicalOperartors.And);
            criteria.Add(
                new Criterion(
                    LedgerEntity.TrustTransaction,
                    TrustTransactionAttributes.MainTransactionId,
                    null, Criterion.Operators.IsNull),
                 Criteria.LogicalOperartors.And);
            criteria.Add(
                new Criterion(
                    LedgerEntity.TrustTransaction,
                    TrustTransactionAttributes.WithdrawToSelf,
                    true, Criterion.Operators.Equal),
                 Criteria.LogicalOperartors.And);

            status = collection.Load(criteria);

            if (status == Status.Success)
            {
                var dalLedgerData = new DASubLedgerTransaction(storage);
                foreach (SubLedgerTransaction trustWithdraw in collection)
                {                    
                    var lstLinkedUnpaidBills = BTSubLedgerTransaction.GetLinkedTrustTransactions(trustWithdraw as TrustTransaction).ToList();
                    foreach (TrustTransaction lnkWithdraw in lstLinkedUnpaidBills)
                    {
                        var crit = new Criteria();
                        crit.Add(
                            new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Payment, Criterion.Operators.Equal),
                            Criteria.LogicalOperartors.And);
                        crit.Add(
                            new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, SubLedgerTransactionMode.TransfertTrust, Criterion.Operators.Equal),
                            Criteria.LogicalOperartors.And);
                        crit.Add(
                            new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, lnkWithdraw.MatterId, Criterion.Operators.Equal),
                            Criteria.LogicalOperartors.And);
                        crit.Add( 
                            new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Reference, lnkWithdraw.Reference, Criterion.Operators.Equal),
                            Criteria.LogicalOperartors.And);
                        crit.Add(
                            new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, lnkWithdraw.TransDate, Criterion.Operators.Equal),
                            Criteria.LogicalOperartors.And);
                        crit.Add(
                            new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalPayAmount, Math.Abs(lnkWithdraw.TotalPayAmount), Criterion.Operators.Equal),
                            Criteria.LogicalOperartors.And);

                        var payCol = new SubLedgerTransactionCollection(context);
                        payCol.Load(crit);

                        if (payCol.Any())
                        {
                            var attribs = new JCAttributeCollection();
                            attribs[SubLedgerTransactionAttributes.SrcTransId] = lnkWithdraw.Id;
                            status = dalLedgerData.BatchUpdate(attribs, payCol.Select(x => x.Id).ToArray());
                            if (status != Status.Success)
                            {
                                return status;
                            }
                        }
                    }
                }
            }

            return status;
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the Logger to be used by this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_9");
                }
                return this.m_logger;
            }
        }
        #endregion

        #region Private Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger m_logger;

        #endregion
    }
}
