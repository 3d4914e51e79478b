/*
 * Wraps a sub-ledger transaction (the payment) in an editable, validating model. Most properties
 * read and write fields of Payment and raise change notifications only when the value actually
 * differs. Derived data is loaded lazily on first read and cached in the m_ fields until
 * DetachData, a setter or a matter change clears it: available modes, banks, the applied-details
 * collection, the financial summary and the amount applied to this payment. Edits to the
 * applied-details collection raise AmountUndistributed, which validation checks against the
 * payment amount. Changing MatterId or InvoiceId discards the applied rows and the summary so that
 * they rebuild for the new matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.TaskScheduling;
using OBVATO.Core.BusinessTools.SystemIntegrity;
using OBVATO.SYRANOR;
using OBVATO.Consigno;
using OBVATO.Core.BusinessConnect.ACD;
using OBVATO.Core.Incorporation;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Payment, the cached fields and the collection event handlers all hang off the model's Data,
    /// so attaching or detaching data goes through AttachData and DetachData to keep them
    /// consistent.
    /// </summary>
    public class PaymentModel : BusinessObjectModel
    {
        #region Properties

        private List<SubLedgerTransactionMode> m_AvailableModes;
        private Dictionary<int, string> m_Banks;
        private string m_CashAccount;
        /// <summary>
        /// Null means not loaded yet; AppliedToAmount fills it once per attached payment.
        /// </summary>
        private decimal? m_AppliedToAmount;
        protected ClientAppliedDetailCollectionModel m_AppliedDetails;
        /// <summary>
        /// Null means not computed yet; the first read of CanEditHeader fills it from
        /// ComputeCanEditHeader.
        /// </summary>
        private bool? m_CanEditHeader;
        private FinancialSummaryModel m_Summary;
        private string m_InvoiceNumber;
        private int m_InvoiceId;
        private SubLedgerTransaction m_Payment;

        /// <summary>
        /// Subtracted from the undistributed amount during validation unless an applied row is
        /// already flagged as an adjustment.
        /// </summary>
        public decimal AdjustmentAmount { get; set; } = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Missing defaults are filled between Tracker.Pause and Tracker.Resume, so these
        /// assignments happen while the tracker is paused.
        /// </summary>
        public PaymentModel( SubLedgerTransaction payment )
            : base( payment )
        {
            payment.Tracker.Pause();

            if ( !payment.TransDate.HasValue )
                payment.TransDate = DateTime.Today;
            
            if( payment.TransMode == SubLedgerTransactionMode.None )
                payment.TransMode = SubLedgerTransactionMode.AccountTransaction;

            // The actor is filled only when none is set and a matter exists; it comes from that
            // matter's client or supplier, and stays null if neither is found.
            if ( payment.ActorRef == null )
            {
                Intervenor i = payment.MatterRef != null ? BTIntervenor.GetClientOrSupplier( payment.MatterRef ) :null;
                if ( i != null )
                {
                    payment.ActorRef = i.Actor;
                }
            }

            payment.Tracker.Resume();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mutable applied rows are reset to zero in every amount and tax part before
        /// BTSubLedgerTransaction.AutoApplyPayment redistributes the payment; rows marked Immutable
        /// keep their stored amounts.
        /// </summary>
        public virtual void AutoApply()
        {
            // Remove amount storage of applied details
            foreach ( AppliedDetail details in Payment.AppliedDetails )
            {
                if ( !details.Immutable )
                {
                    details.Amount = 0;
                    details.FeeAmount = 0;
                    details.OutlayAmount = 0;
                    details.Tax1Amount = 0;
                    details.Tax2Amount = 0;
                }
            }

            BTSubLedgerTransaction.AutoApplyPayment(this.Payment);
        }

        /// <summary>
        /// Reports Status.Saved and does not modify Payment.
        /// </summary>
        public override Status Save()
        {
            return Status.Saved;
        }

        #region Payment

        /// <summary>
        /// The setters in this region share one pattern: they write through to Payment and notify
        /// only when the new value differs, so that assigning the same value raises no event.
        /// </summary>
        public DateTime? PaymentDate
		{
			get
			{
				return this.Payment.TransDate;
			}
			set
			{
				if ( this.Payment.TransDate != value )
				{
					this.Payment.TransDate = value;
                    this.NotifyPropertyChanged( "PaymentDate" );
				}
			}
		}

        public string Number
		{
			get
			{
				return Payment.Number;
			}
			set
			{
                if (Payment.Number != value)
				{
					Payment.Number = value;
					this.NotifyPropertyChanged( "Number" );
				}
			}
		}

        public string Reference
		{
			get
			{
				return Payment.Reference;
			}
			set
			{
                if (Payment.Reference != value)
				{
					Payment.Reference = value;
					this.NotifyPropertyChanged( "Reference" );
				}
			}
		}

        /// <summary>
        /// With no attached payment the getter yields an empty string and the setter ignores the
        /// value.
        /// </summary>
        public virtual string Description
		{
			get
			{
                if ( this.Payment == null )
					return String.Empty;

                return this.Payment.Description;
			}
			set
			{
                if ( this.Payment == null )
                    return;

                if (Payment.Description != value)
				{
                    Payment.Description = value;
                    this.NotifyPropertyChanged( "Description" );
				}
			}
		}
        
        /// <summary>
        /// AmountUndistributed is derived from Amount, so both are notified when the total changes.
        /// </summary>
        public virtual decimal Amount
		{
			get
			{
				return Payment.TotalPayAmount;
			}
			set
			{
                if ( this.Payment.TotalPayAmount != value )
				{
					this.Payment.TotalPayAmount = value;
                    this.NotifyPropertyChanged( "Amount");
                    this.NotifyPropertyChanged( "AmountUndistributed" );
				}
			}
		}

		/// <summary>
		/// Derived on every read as the total, minus the applied amount of each row, minus what
		/// other transactions applied to this one. Example: Amount 500, rows applying 200 and 100,
		/// AppliedToAmount 50 gives 150.
		/// </summary>
		public decimal AmountUndistributed
		{
			get
			{
				return this.Amount - this.AppliedDetails.Sum(x => x.AppliedAmount) - this.AppliedToAmount;
			}
            set
			{
				
			}
		}

        /// <summary>
        /// Besides PaymentMode, the other names are notified because their values are expected to
        /// depend on the mode.
        /// </summary>
        public SubLedgerTransactionMode PaymentMode
        {
            get
            {
                return this.Payment.TransMode;
            }
            set
            {
                if ( this.Payment.TransMode != value )
                {
                    this.Payment.TransMode = value;
                    this.NotifyPropertyChanged( "PaymentMode" );
                    this.NotifyPropertyChanged( "CanProduceCheckOnSave" );
                    this.NotifyPropertyChanged( "CanProduceCheckNow" );
                    this.NotifyPropertyChanged( "CanPrintCheckNow" );
                    this.NotifyPropertyChanged( "CanSelectBank" );
                }
            }
        }
        
        /// <summary>
        /// Seven base modes are filtered by GetARTransactionMode for the matter's info bureau, or
        /// the current one when there is no matter. BankTransfer and Paypal are appended only when
        /// the payment already uses them, so an existing payment's mode stays in the list. The list
        /// is cached until DetachData.
        /// </summary>
        public virtual List<SubLedgerTransactionMode> AvailableModes
        {
            get
            {
                if ( m_AvailableModes == null )
                {
                    m_AvailableModes = new List<SubLedgerTransactionMode>();
                    m_AvailableModes.Add( SubLedgerTransactionMode.AccountTransaction );
                    m_AvailableModes.Add( SubLedgerTransactionMode.Cash );
                    m_AvailableModes.Add( SubLedgerTransactionMode.CreditCard );
                    m_AvailableModes.Add( SubLedgerTransactionMode.Credit_Card_on_line );
                    m_AvailableModes.Add( SubLedgerTransactionMode.Interac );
                    m_AvailableModes.Add( SubLedgerTransactionMode.BankChequeCertified );
                    m_AvailableModes.Add( SubLedgerTransactionMode.PaylandShort);
                    this.m_AvailableModes = BTSubLedgerTransaction.GetARTransactionMode(this.Context, this.Payment.MatterRef != null ? this.Payment.MatterRef.InfoBureauId : this.Context.GetCurrentInfoBureau().Id, this.m_AvailableModes);

                    if ( PaymentMode == SubLedgerTransactionMode.BankTransfer )
                        m_AvailableModes.Add( SubLedgerTransactionMode.BankTransfer );

                    if (PaymentMode == SubLedgerTransactionMode.Paypal)
                        m_AvailableModes.Add(SubLedgerTransactionMode.Paypal);
                }

                return m_AvailableModes;
            }
        }

        public int SelectedBank
        {
            get
            {
                return Payment.MainAccountId;
            }
            set
            {
                if ( Payment.MainAccountId != value )
                {
                    Payment.MainAccountId = value;
                    NotifyPropertyChanged( "SelectedBank" );
                }
            }
        }
        
        /// <summary>
        /// Loaded once from BTGL.GetBanks and then reused; the setter replaces the cache without a
        /// notification.
        /// </summary>
        public Dictionary<int, string> Banks
        {
            get
            {
                if ( m_Banks == null )
                {
                    m_Banks = BTGL.GetBanks( this.Context, true );
                }
                return m_Banks;
            }
            set
            {
                if ( m_Banks != value )
                {
                    m_Banks = value;
                }
            }
        }

        /// <summary>
        /// Shows the system account's number and name for the matter's info bureau, or "..." when
        /// none is found. Because the cache test is IsNullOrEmpty, an empty value set through the
        /// setter triggers a fresh lookup on the next read.
        /// </summary>
        public string CashAccount
        {
            get
            {
                if ( string.IsNullOrEmpty( m_CashAccount ) )
                {
                    var account = BTGL.GetSystemAccount( this.Context, 102, this.Payment.MatterRef.InfoBureauId );
                    if ( account != null )
                        m_CashAccount = account.Number + " " + account.Name;
                    else
                        m_CashAccount = "...";
                }
                return m_CashAccount;
            }
            set
            {
                m_CashAccount = value;
                NotifyPropertyChanged( "CashAccount" );
            }
        }
        
        public virtual Matter MatterRef
        {
            get
            {
                return Payment.MatterRef;
            }
        }

        public Actor ActorRef
        {
            get
            {
                return Payment.ActorRef;
            }
            set
            {
                if ( Payment.ActorRef != value )
                    Payment.ActorRef = value;
            }
        }

        /// <summary>
        /// Looked up on every read, with no caching, from the GST/PST tax group of the payment's
        /// matter.
        /// </summary>
        public TaxGroup AvailableTaxGroup
	    {
	        get
	        {
                if ( Payment != null )
                {
                    return BTTax.GetTaxGroup( TaxGroupTypeId.GSTPSTTaxes, Payment.MatterRef, Context );
                }
                return null;
            }
	    }

        /// <summary>
        /// Remuneration, credit card, source deduction and deposit transactions are built as trust
        /// collections. With edit permission, RefreshAppliedDetails runs first so that the
        /// collection wraps the added open items, and the handlers keep AmountUndistributed
        /// current. Without permission, only the existing rows are wrapped and no handlers are
        /// attached.
        /// </summary>
        public ClientAppliedDetailCollectionModel AppliedDetails
        {
            get
            {
                if ( m_AppliedDetails == null )
                {
                    if ( Payment != null )
                    {
                        bool IsTrustTransaction = false;
                        if( Payment.TransType == SubLedgerTransactionType.Remuneration || Payment.TransType == SubLedgerTransactionType.CreditCardTransaction || Payment.TransType == SubLedgerTransactionType.SourceDeduction || Payment.TransType == SubLedgerTransactionType.Deposit )
                        {
                            IsTrustTransaction = true;
                        }

                        if ( CanEditApplied )
                        {
                            RefreshAppliedDetails();
                            m_AppliedDetails = new ClientAppliedDetailCollectionModel( Payment.AppliedDetails, AvailableTaxGroup, IsTrustTransaction );
                            m_AppliedDetails.CollectionItemModified += m_AppliedDetails_CollectionItemModified;
                            m_AppliedDetails.CollectionChanged += m_AppliedDetails_CollectionChanged;
                        }
                        else
                        {
                            m_AppliedDetails = new ClientAppliedDetailCollectionModel( Payment.AppliedDetails, AvailableTaxGroup, IsTrustTransaction );
                        }
                    }
                }
                return m_AppliedDetails;
            }
            set
            {
                if ( m_AppliedDetails != value )
                {
                    m_AppliedDetails = value;
                    NotifyPropertyChanged( "AppliedDetails" );
                }
            }
        }

        /// <summary>
        /// Adds one zero-amount applied row for each unpaid transaction of an appliable type on the
        /// payment's matter that has no row yet; existing rows are matched by AppliedToId and left
        /// untouched.
        /// </summary>
        public virtual void RefreshAppliedDetails()
        {
            this.Payment.Tracker.Pause();

            IEnumerable<SubLedgerTransaction> availableDetails = BTSubLedgerTransaction.GetNotPaid( GetClientTransactionType(), new int[] { this.Payment.MatterId }, this.Payment.Id, Context );

            if ( availableDetails != null )
            {
                // The sort key is the date as yyyyMMdd followed by the id zero-padded to 20
                // digits, so string order matches date order, then numeric id order. Example: ids
                // 9 and 10 on the same date compare as ...09 and ...10, so 9 comes first. A
                // missing date sorts first as DateTime.MinValue.
                var sort = availableDetails.OrderBy( x => x.TransDate.GetValueOrDefault().ToString("yyyyMMdd") + x.Id.ToString().PadLeft( 20, '0' ) );

                foreach ( var transationToAdd in sort )
                {
                    bool found = false;
                    foreach ( AppliedDetail detailToVerify in Payment.AppliedDetails )
                    {
                        if ( detailToVerify.AppliedToId == transationToAdd.Id )
                        {
                            found = true;
                            break;
                        }
                    }

                    if ( !found )
                    {
                        AppliedDetail detailToAdd = new AppliedDetail( Context );
                        detailToAdd.AppliedToRef = transationToAdd;
                        detailToAdd.Amount = 0;
                        detailToAdd.SourceRef = this.Payment;
                        Payment.AppliedDetails.Add( detailToAdd );
                    }
                }
            }

            this.Payment.Tracker.Resume();
        }

        /// <summary>
        /// For a saved payment, sums the absolute amounts of every applied detail whose AppliedToId
        /// is this payment. Example: -40 and 25 give 65. A new payment (Id 0 or less) gives 0. The
        /// result is cached until DetachData.
        /// </summary>
        public decimal AppliedToAmount
		{
			get
			{
                if ( m_AppliedToAmount == null )
                {
                    if ( this.Payment.Id > 0 )
                    {
                        var dal = new AppliedDetailCollection(Context);
                        dal.Load(
                            new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, this.Payment.Id),
                            (uint)ConnectionRetrieveOptions.None);

                        m_AppliedToAmount = dal
                            .Select(x => Math.Abs(x.Amount))
                            .Sum();
                    }
                    else
                        m_AppliedToAmount = 0;
                }
                return m_AppliedToAmount.GetValueOrDefault();
            }
        }

        public bool IsTrust
        {
            get
            {
                return BTSubLedgerTransaction.IsTrustTransaction(this.Payment);
            }
        }

        /// <summary>
        /// Any change to an applied row's values can move the undistributed remainder.
        /// </summary>
        protected virtual void m_AppliedDetails_CollectionItemModified( object sender, CollectionItemModifiedEventArgs e )
        {
            NotifyPropertyChanged( "AmountUndistributed" );
        }

        /// <summary>
        /// Adding or removing rows changes the sum used by AmountUndistributed.
        /// </summary>
        void m_AppliedDetails_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            NotifyPropertyChanged( "AmountUndistributed" );
        }

        #endregion Payment

        #region States
        
        /// <summary>
        /// A new payment is always editable; otherwise BTSubLedgerTransaction decides.
        /// </summary>
        protected virtual bool ComputeCanEditHeader
        {
            get
            {
                return this.IsNew || BTSubLedgerTransaction.CanEditTransaction( Payment );
            }
        }
        
        /// <summary>
        /// Computed once and cached; the setter can override the computed value and notifies on
        /// change.
        /// </summary>
        public bool CanEditHeader
        {
            get
            {
                if ( m_CanEditHeader == null )
                    m_CanEditHeader = ComputeCanEditHeader;

                return m_CanEditHeader.GetValueOrDefault();
            }
            set
            {
                if ( m_CanEditHeader != value )
                {
                    m_CanEditHeader = value;
                    NotifyPropertyChanged( "CanEditHeader" );
                }
            }
        }

        /// <summary>
        /// Asked of the permission manager on every read, not cached. It also decides whether
        /// AppliedDetails is built with open items and change handlers.
        /// </summary>
        public virtual bool CanEditApplied
        {
            get
            {
                return Singleton<PermissionManager>.Instance.HasAccess( -1342, 2, this.Context );
            }
        }

        /// <summary>
        /// Lists the transaction types this payment's type can be applied to, used to query open
        /// items.
        /// </summary>
        public virtual SubLedgerTransactionType[] GetClientTransactionType()
        {
            return BTSubLedgerTransaction.GetAppliableToTransactionType( this.Payment.TransType ).ToArray();
        }
        
        #endregion States

        #region Financial summary
        
        /// <summary>
        /// Built for the matter id, or null when there is no matter. The flag is true for
        /// Remuneration and CreditCardTransaction. Amounts load immediately, and assigning null
        /// forces a rebuild on the next read.
        /// </summary>
        public FinancialSummaryModel Summary
		{
			get
			{
                if ( m_Summary == null )
                {
                    int? matterId = null;
                    
                    if ( MatterRef != null )
                        matterId = MatterRef.Id;

                    m_Summary = new MatterFinancialSummaryModel( this.Context, matterId, this.Payment.TransType == SubLedgerTransactionType.Remuneration || this.Payment.TransType == SubLedgerTransactionType.CreditCardTransaction );
                    
                    m_Summary.UpdateAmount();
                }
                return m_Summary;
			}
			set
			{
				if ( m_Summary != value )
				{
					m_Summary = value;
					NotifyPropertyChanged( "Summary" );
				}
			}
		}

        #endregion FinancialSummary

        #region Matter

        /// <summary>
        /// Zero and unchanged values are ignored. The old collection's notifications and handlers
        /// are detached first, so the discarded collection no longer raises events into this model.
        /// Rows of the old matter are cleared, the summary is reset, and the actor follows the new
        /// matter's client or supplier. The notifications make bound views re-read AppliedDetails,
        /// which then rebuilds lazily.
        /// </summary>
        public int MatterId
        {
            get
            {
                return Payment.MatterId;
            }
            set
            {
                if ( Payment.MatterId != value && value != 0 )
                {
                    // Detach old applied collection
                    if ( m_AppliedDetails != null )
                    {
                        m_AppliedDetails.DetachItemNotification();
                        m_AppliedDetails.CollectionChanged -= m_AppliedDetails_CollectionChanged;
                        m_AppliedDetails.CollectionItemModified -= m_AppliedDetails_CollectionItemModified;
                        m_AppliedDetails = null;
                    }

                    Payment.AppliedDetails.Clear();

                    this.Payment.MatterId = value;

                    this.Summary = null;

                    Intervenor clt = BTIntervenor.GetClientOrSupplier( MatterRef );
                    if ( clt != null )
                        Payment.ActorRef = clt.Actor;

                    NotifyPropertyChanged( "MatterId" );
                    NotifyPropertyChanged( "AppliedDetails" );
                    NotifyPropertyChanged( "AmountUndistributed" );
                }
            }
        }

        #endregion Matter

        #region Invoice

        public string InvoiceNumber
		{
			get
			{
				return m_InvoiceNumber;
			}			
		}
		
		/// <summary>
		/// Loads the invoice transaction and sets MatterId through its property, so the
		/// matter-reset steps run before the invoice number is stored and both changes are
		/// announced.
		/// </summary>
		public int InvoiceId
		{
			get
			{
				return m_InvoiceId;
			}
			set
			{
				if ( m_InvoiceId != value )
				{
					m_InvoiceId = value;                    
					var invoice = Singleton<SubLedgerTransactionCreator>.Instance.Create( m_InvoiceId, this.Context );
					
					this.MatterId = invoice.MatterId;
					m_InvoiceNumber = invoice.Number;

					NotifyPropertyChanged( "InvoiceId" );
					NotifyPropertyChanged( "InvoiceNumber" );
				}
			}
		}
		
		#endregion

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Empty when the payment has no general-ledger transaction.
        /// </summary>
        public string GLTransactionNumber
		{
			get
			{
                return Payment.GLTransactionRef != null ? Payment.GLTransactionRef.Number : string.Empty;
			}
		}

        #endregion

        #region Check

        /// <summary>
        /// On first use, check information is initialized from the payment and stored on it, so
        /// later calls return the same object.
        /// </summary>
        public CheckInfo GetCheck()
        {
            var check = Payment.Check;
            if ( check == null )
            {
                check = BTSubLedgerTransaction.InitializeCheckInfos( Payment );
                Payment.Check = check;
            }
            return check;
        }

        /// <summary>
        /// A check counts as produced once it carries a non-empty number.
        /// </summary>
        public bool CheckAlreadyProduced
        {
            get
            {
                CheckInfo check = GetCheck();
                return check != null && !String.IsNullOrEmpty( check.Number );
            }
        }

        #endregion Check

        #region Description and type

        /// <summary>
        /// True when the Reference attribute had a non-null value when loaded, regardless of later
        /// edits.
        /// </summary>
        public bool HasReferenceNumberOriginaly
        {
            get
            {
                return Payment != null && Payment.OriginalAttributeValue(SubLedgerTransactionAttributes.Reference) != null;
            }
        }

        /// <summary>
        /// New payments use the generated description; a produced check forces the user's
        /// description; otherwise it depends on whether a reference existed when loaded.
        /// </summary>
        public virtual bool UseUserDescription
        {
            get
            {
                if ( this.IsNew )
                    return false;
                else if ( this.CheckAlreadyProduced )
                    return true;
                else 
                    return HasReferenceNumberOriginaly;
            }
        }

        protected virtual string UserDescriptionDelimeter
        {
            get
            {
                return null;
            }
            set
            {                
            }
        }

        public int TypeId
        {
            get
            {
                return Payment.TypeId;
            }
            set
            {                
                if ( Payment.TypeId != value )
                {
                    Payment.TypeId = value;
                    NotifyPropertyChanged( "TypeId");
                }
            }
        }
        
        #endregion Description and type

        #region Advance management

        /// <summary>
        /// Data cast to SubLedgerTransaction and cached; this is null when Data is another type,
        /// and DetachData clears the cache.
        /// </summary>
        internal SubLedgerTransaction Payment
		{
			get
			{
				if ( m_Payment == null )
				{
					m_Payment = Data as SubLedgerTransaction;
				}
				
				return m_Payment;
			}
		}

        public SubLedgerTransaction GetTransaction()
        {
            return Payment;
        }

        #endregion Advance management

        #region IModel

        /// <summary>
        /// Notifying with a null name signals that every property may have changed, so bindings
        /// re-read all values for the newly attached data.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            
            this.NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Unsubscribes from the applied collection and clears each lazily filled cache, so the
        /// next attached payment recomputes them from scratch.
        /// </summary>
        protected override void DetachData()
        {
            base.DetachData();

            m_Payment = null;
            m_Summary = null;
            
            if ( m_AppliedDetails != null )
            {
                m_AppliedDetails.DetachItemNotification();
                m_AppliedDetails.CollectionChanged -= m_AppliedDetails_CollectionChanged;
                m_AppliedDetails.CollectionItemModified -= m_AppliedDetails_CollectionItemModified;
                m_AppliedDetails = null;
            }

            m_AvailableModes = null;
            m_CanEditHeader = null;
            m_AppliedToAmount = null;
        }
        
        /// <summary>
        /// A change in the payment's dirty state also re-announces the two editability flags.
        /// </summary>
        public override void OnDataPropertyChanged( string propertyName )
        {
            base.OnDataPropertyChanged( propertyName );

            switch ( propertyName )
            {
                case "IsDirty":
                    {
                        NotifyPropertyChanged( "CanEditHeader" );
                        NotifyPropertyChanged( "CanEditApplied" );
                        break;
                    }
            }
        }

        /// <summary>
        /// Appends the applied rows' errors under a bullet prefix after the model's own errors.
        /// </summary>
        protected override void FillErrorMsg( List<string> errors, int errorLevel = 0 )
        {
            const string prefix = "      • ";
            base.FillErrorMsg( errors, errorLevel );
            errors.Add( AppliedDetails.GetCollectionErrorMsg( AppliedDetails.Name, prefix, errorLevel ) );
        }
        #endregion IModel

        #region IDataErrorInfo

        /// <summary>
        /// Each rule is registered under the property name it reports on; Type maps to
        /// ValidateType.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            this.ValidationManager.Register( "PaymentDate", ValidateTransDate );
            this.ValidationManager.Register( "Amount", ValidateAmount );
            this.ValidationManager.Register( "AmountUndistributed", ValidateAmountUndistributed );
            this.ValidationManager.Register( "Type", ValidateType );

            base.InitializeValidationManager();
        }

        /// <summary>
        /// The applied rows are validated even when the base validation has already failed.
        /// </summary>
        public override bool IsValid()
        {
            bool valid = base.IsValid();

            if( !AppliedDetails.IsValid() )
            {
                valid = false;
            }

            return valid;
        }

        #region Rules

        protected virtual void ValidateTransDate(ValidationResult result)
        {
            this.Payment.ValidateTransDate(result);
 
        }

        protected virtual void ValidateType(ValidationResult result)
        {
            // Only Payment transactions require a type; a TypeId of 0 means none was chosen.
            if (Payment.TransType == SubLedgerTransactionType.Payment && TypeId == 0)
            {
                result.ErrorMessage = CoreStrings.ErrorNoCreditTypes;
            }
        }

        protected virtual void ValidateAmount( ValidationResult result )
      {
          this.Payment.ValidateAmount(result);
      }

        /// <summary>
        /// The adjustment amount is taken from the remainder only when no applied row is flagged as
        /// an adjustment, so it is not counted twice. Example: a remainder of 20 with
        /// AdjustmentAmount 30 and no adjustment row gives -10, which fails.
        /// </summary>
        protected virtual void ValidateAmountUndistributed( ValidationResult result )
        {

            decimal amountUndistributed = AmountUndistributed.AsAmount();
            if(!this.AppliedDetails.Any(x => x.IsAdjustment == true))
                amountUndistributed -= this.AdjustmentAmount;

            if ( amountUndistributed.AmountIsNegative(false) )
            {
                result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
            }
        }

        /// <summary>
        /// An existing provision on the matter produces a level-1 message rather than a blocking
        /// error.
        /// </summary>
        protected virtual void ValidateSummary(ValidationResult result)
        {
            if (Summary.Billed.Provision > 0)
            {                
                result.ErrorLevel = 1;
                result.ErrorMessage = ModelStrings.LedgerProvisionExistWarning;
            }
        }

        
        /// <summary>
        /// Checked only for new payments or those with a general-ledger transaction; source
        /// deductions get the bank-specific message.
        /// </summary>
        protected virtual void ValidateSelectedBank(ValidationResult result)
        {                       
            if (this.IsNew || Payment.GLTransactionRef != null)
            {                
                if (this.SelectedBank == 0)
                {
                    result.ErrorMessage = Payment.TransType == SubLedgerTransactionType.SourceDeduction ? CoreStrings.ErrTransactionNoMainBankRef : CoreStrings.ErrTransactionNoMainAccountRef;                    
                }
            }
        }
        
        /// <summary>
        /// Static so that it can be run with only a context and a transaction type, without a
        /// model.
        /// </summary>
        public static void ValidateSystemAccountsRule( ValidationResult result, Context context, SubLedgerTransactionType type )
        {
            if ( !BTSubLedgerTransaction.ValidSystemAccounts( context, type ) )
            {
                result.ErrorMessage = ModelStrings.ErrNeedConfigSystemAccount;
            }
        }	    
        #endregion
        
        #endregion IDataErrorInfo

        /// <summary>
        /// Uses the matter's language code, or falls back to the lowercase two-letter language of
        /// the context culture.
        /// </summary>
        protected string GetInvoiceLanguageCode()
        {
            Matter matter = MatterRef;
            string clientLng = (matter != null && matter.Language != null) ? matter.Language.Code : this.Context.Culture.TwoLetterISOLanguageName.ToLower();
            return clientLng;
        }

        /// <summary>
        /// Does nothing without a general-ledger transaction. A new payment takes transDesc or the
        /// GL description, and the GL description gets " / " plus the generated entry text. An
        /// existing payment takes the user's or the GL description. If Reference changed, the
        /// formatted reference is appended to the GL description, based on the UseUserDescription
        /// property rather than the useUserDescription argument.
        /// </summary>
        protected void SyncDescriptionBeforeSave( string userDescription, bool useUserDescription, string transDesc = null, string transNum = null )
        {
            if ( Payment.GLTransactionRef == null )
                return;

            if ( IsNew )
            {
                Payment.Description = !string.IsNullOrEmpty( transDesc ) ? transDesc : Payment.GLTransactionRef.Description;
                Payment.GLTransactionRef.Description += " / " + BTSubLedgerTransaction.GetGLEntryDescription( Payment, false, false, transNum );
                return;
            }

            if ( useUserDescription )
            {
                Payment.Description = userDescription;
            }
            else
            {
                Payment.Description = Payment.GLTransactionRef.Description;
            }

            if ( Payment.HasAttributeChanged( SubLedgerTransactionAttributes.Reference ) )
            {
                if ( !UseUserDescription )
                {
                    Payment.GLTransactionRef.Description += !string.IsNullOrEmpty( Payment.Reference ) ? " / " + String.Format( CoreStrings.ReferenceDescription, Payment.Reference ) : String.Empty;
                }
            }
        }
    }
}
