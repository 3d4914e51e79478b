using System;

using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Cette classe permet la modélisation des transactions en fidéicommis
    /// Ce type de transaction permet de traiter des dépôts ou retrait en fidéicommis associés à un dossier. Il ne s'agit pas ici d'un retrait pour paiement.
    /// Ceci reste de la responsabilité de l'application.
    /// </summary>
    public class TrustTransaction : SubLedgerTransaction
    {
        #region Fields
        Logger m_logger = null;
        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// A new trust transaction defaults to a deposit (TrustAdvance). The id and attribute
        /// constructors leave the stored type as it is.
        /// </summary>
        public TrustTransaction(Context context = null) : this(0, context) { TransType = SubLedgerTransactionType.TrustAdvance; }
        public TrustTransaction(int internalId, Context context = null) : base(internalId, context) { }

        public TrustTransaction(OBVATO.Core.DataAccess.JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }
        #endregion

        #region Properties
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                { m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.TrustTransaction"); }
                return m_logger;
            }
        }
        #endregion

        #region Protected methods
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public override Status DoSave()
        {
            // Fills only empty values: availability falls back to the transaction date and
            // WithdrawToSelf to false. Values already set are kept.
            Attributes.SetIfEmpty(TrustTransactionAttributes.DisponibilityDate, TransDate);
            Attributes.SetIfEmpty(TrustTransactionAttributes.WithdrawToSelf, false);
            return base.DoSave();
        }

        /// <summary>
        /// Runs only when the base check left no message. A deposit (TrustAdvance) may not carry a
        /// negative fee or settlement amount. Every other type counts as a withdrawal and may not
        /// carry a positive amount, so a mix of signs in one record always fails.
        /// </summary>
        public override void ValidateAmount(ValidationResult result)
        {
            base.ValidateAmount(result);
            if (string.IsNullOrEmpty(result.ErrorMessage))
            {
                if (TransType == SubLedgerTransactionType.TrustAdvance)
                {
                    // Vérification spécifique aux dépôts, on ne doit pas avoir de retrait.
                    if ((MntFee.AmountIsNegative(false)) || (MntSettlement.AmountIsNegative(false)))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
                        return;
                    }
                }
                else
                {
                    // Vérification spécifique aux retraits, on ne doit pas avoir de dépôt.
                    if ((MntFee.AmountIsPositive(false)) || (MntSettlement.AmountIsPositive(false)))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
                    }
                }
            }
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Provision des honoraires
        /// </summary>
        /// <value>The fee amount.</value>
        public decimal MntFee
        {
            get { return Attributes[TrustTransactionAttributes.MntFee].CastTo<decimal>(); }
            set { SetAttribute(TrustTransactionAttributes.MntFee, value, "MntFee"); }
        }

        /// <summary>
        /// Provision du reglement.
        /// </summary>
        /// <value>The cash amount.</value>
        public decimal MntSettlement
        {
            get { return Attributes[TrustTransactionAttributes.MntSettlement].CastTo<decimal>(); }
            set { SetAttribute(TrustTransactionAttributes.MntSettlement, value, "MntSettlement"); }
        }

        /// <summary>
        /// Provision des honoraires restant apres withdrawal
        /// </summary>
        /// <value>The fee amount.</value>
        public decimal BalanceFee
        {
            get { return Attributes[TrustTransactionAttributes.MntBalanceFee].CastTo<decimal>(); }
            set { SetAttribute(TrustTransactionAttributes.MntBalanceFee, value, "BalanceFee"); }
        }

        /// <summary>
        /// Provision du reglement restant apres withdrawal
        /// </summary>
        /// <value>The cash amount.</value>
        public decimal BalanceSettlement
        {
            get { return Attributes[TrustTransactionAttributes.MntBalanceSettlement].CastTo<decimal>(); }
            set { SetAttribute(TrustTransactionAttributes.MntBalanceSettlement, value, "BalanceSettlement"); }
        }

        /// <summary>
        /// Date à laquelle le CPF est disponnible.
        /// </summary>
        /// <value>The disponibility date.</value>
        public DateTime DisponibilityDate
        {
            get { return Attributes[TrustTransactionAttributes.DisponibilityDate].CastTo<DateTime>(); }
            // Only the date part is stored, so any time of day is dropped.
            set { SetAttribute(TrustTransactionAttributes.DisponibilityDate, value.Date, "DisponibilityDate"); }
        }

        public int MainTransactionId
        {
            get { return Attributes[TrustTransactionAttributes.MainTransactionId].CastTo<int>(); }
            set { SetAttribute(TrustTransactionAttributes.MainTransactionId, value, "MainTransactionId"); }
        }

        /// <summary>
        /// True if withdraw should be contribute to IIP
        /// </summary>
        public bool WithdrawToSelf
        {
            get { return Attributes[TrustTransactionAttributes.WithdrawToSelf].CastTo<bool>(); }
            set { SetAttribute(TrustTransactionAttributes.WithdrawToSelf, value, "WithdrawToSelf"); }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Clears the amounts and the remaining balances before the base void, so the voided record
        /// carries no trust amounts.
        /// </summary>
        public override void Void(bool ignoreGLTrans = false)
        {
            MntFee = decimal.Zero;
            MntSettlement = decimal.Zero;
            BalanceFee = decimal.Zero;
            BalanceSettlement = decimal.Zero;
            base.Void(ignoreGLTrans);
        }

        #endregion
    }
}
