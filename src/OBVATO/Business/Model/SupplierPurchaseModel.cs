/*
 * Presents a supplier subledger transaction (a purchase invoice, optionally paid at once) together
 * with its linked GL transaction as an editable model. The user edits debit lines in Postings and
 * may type TPS and TVQ amounts. Tax amounts and the pre-tax total are cached in nullable fields,
 * and posting events reset them. On load, StripPostings removes the counter-entry and tax lines
 * that were generated earlier, so only the user's lines remain and the stored tax amounts are
 * recovered. On validation, AccountingFromTheInvoice rebuilds every GL posting from those lines
 * and taxes. Save then stores the tax details, links the allocated activities and advances the
 * template's next date.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.MetaData;
using System.Collections.Specialized;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Works over Data through two lazily cached views: Transaction (Data cast to
	/// SupplierTransaction) and GLTransaction (its GLTransactionRef). DetachData clears both, so
	/// they are fetched again for newly attached data.
	/// </summary>
	public class SupplierPurchaseModel: BusinessObjectModel
	{
		#region -Fields-
		/// <summary>
		/// Built on first read from the transaction's actor. Setting it to null through the
		/// SupplierCard setter forces a rebuild on the next read.
		/// </summary>
		private SupplierModel m_SupplierCard;
		private FinancialSummaryModel m_Summary;
		private Dictionary<int, string> m_Banks;
		private List<SubLedgerTransactionMode> m_TransModeAvailable;
		/// <summary>
		/// Set by InitializeFromTemplate. When Save succeeds with a transaction date, the template
		/// with this id gets its dates moved forward.
		/// </summary>
		private int? m_TemplateId;
		/// <summary>
		/// Null means the value is unknown and is computed on the next read. A non-null value,
		/// including 0 or an amount typed by hand, is kept until RefreshTaxes or a posting change
		/// resets it.
		/// </summary>
		private decimal? m_TPSTaxAmount;
		private decimal? m_TVQTaxAmount;
		/// <summary>
		/// Cached sum of the lines' AsDebit values. It is reset by every posting add, remove or
		/// amount edit.
		/// </summary>
		private decimal? m_TotalBeforeTax;
		/// <summary>
		/// Only the user's choice. The public property also requires CanProduceCheckOnSave.
		/// </summary>
		private bool m_ProduceCheckOnSave = true;
		private ActivityCollectionModel m_InvoicedActivities;
		/// <summary>
		/// Raw collection behind m_InvoicedActivities. Save writes it after the transaction itself,
		/// so the activities can point to the saved Data.Id.
		/// </summary>
		private ActivityCollection m_Activities;
		private bool m_AllowAllocation;
		private Tax m_TPSTax;
		private Tax m_TVQTax;
		private SupplierTransaction m_SupplierTransaction;
		private GLTransaction m_GLTransaction;
		private PostingCollectionModel m_Postings;
		/// <summary>
		/// Decides, in AccountingFromTheInvoice, whether the total is recorded as paid (balance 0)
		/// or left as the open balance.
		/// </summary>
		private bool m_IncludePayment;
		private List<GLAccount> m_ExcludedAccounts;
		#endregion

		#region -Constructors-
		#region SupplierPurchaseModel
		/// <summary>
		/// A new transaction takes its mode from includePayment: Check when true, Invoice when
		/// false. An existing transaction keeps its stored TransMode, and the payment flag is
		/// derived from it.
		/// </summary>
		public SupplierPurchaseModel(SubLedgerTransaction transaction, bool includePayment = true)
			: base(transaction)
		{
			AllowAllocation = true;
			if (transaction.IsNew)
			{
				// The tracker is paused so that assigning the default TransMode is not counted as
				// a user change on a fresh transaction.
				transaction.Tracker.Pause();
				m_IncludePayment = includePayment;
				if (!includePayment)
					TransMode = SubLedgerTransactionMode.Invoice;
				else
					TransMode = SubLedgerTransactionMode.Check;
				transaction.Tracker.Resume();
			}
			else
			{
				// Any stored mode other than Invoice (Check, card, EFT and so on) means the
				// payment was recorded together with the purchase.
				m_IncludePayment = TransMode != SubLedgerTransactionMode.Invoice;
				m_ExcludedAccounts = new List<GLAccount>();
			}
			// Runs after the mode is settled. For an existing transaction it also loads the stored
			// TPS and TVQ amounts into the caches.
			IntitializeTaxes();
		}
		#endregion
		#endregion

		public override bool IsDirty
		{
			get
			{
				// A GL change counts only when both the GL transaction's own flag and its tracker
				// report dirty. The tax setters raise GLTransaction.IsDirty directly.
				return base.IsDirty || (GLTransaction != null && GLTransaction.IsDirty && GLTransaction.Tracker.IsDirty);
			}
		}

		#region -Supplier-
		#region SupplierTaxGroup
		public TaxGroup SupplierTaxGroup
		{
			get
			{
				if (SupplierCard == null || SupplierCard.TaxGroupClassificationSelected == null)
					return null;

				// A MatterId of 0 passes a null matter, so the tax group then comes from the
				// supplier's classification alone.
				var matter = MatterId != 0 ? Singleton<MatterCreator>.Instance.Create(MatterId, Context) : null;

				return BTTax.GetTaxGroup(matter, SupplierCard.TaxGroupClassificationId);
			}
		}
		#endregion

		#region AllowAnyTaxes
		public bool AllowAnyTaxes
		{
			get
			{
				return AllowTPSTaxes || AllowTVQTaxes;
			}
		}
		#endregion

		#region AllowTPSTaxes
		public bool AllowTPSTaxes
		{
			get
			{
				// An amount typed or loaded by hand keeps TPS available even when no Tax object
				// was resolved for it.
				return TPSTax != null || TPSTaxAmount.GetValueOrDefault(0) != 0;
			}
		}
		#endregion

		#region TPSTax
		public Tax TPSTax
		{
			get
			{
				return m_TPSTax;
			}
		}
		#endregion

		#region AllowTVQTaxes
		public bool AllowTVQTaxes
		{
			get
			{
				return TVQTax != null || TVQTaxAmount.GetValueOrDefault(0) != 0;
			}
		}
		#endregion

		#region TVQTax
		public Tax TVQTax
		{
			get
			{
				return m_TVQTax;
			}
		}
		#endregion

		#region IsPurchaseAndPayment
		public bool IsPurchaseAndPayment
		{
			get
			{
				// A new transaction relies on the constructor flag. A saved one asks the
				// transaction itself, because the flag was only derived from its mode.
				if (Transaction.IsNew)
					return m_IncludePayment;
				else
					return Transaction.IsTransactionAndPayment();
			}
		}
		#endregion

		#region SupplierName
		public string SupplierName
		{
			get
			{
				if (SupplierCard == null)
					return string.Empty;
				else
					return SupplierCard.Number;
			}
		}
		#endregion

		#region SupplierCard
		private SupplierModel SupplierCard
		{
			get
			{
				// When the actor has no supplier, the field stays null and the lookup is tried
				// again on every read.
				if (m_SupplierCard == null)
				{
					var supplier = Transaction.ActorRef.GetSupplierBO(false);
					if (supplier != null)
					{
						m_SupplierCard = new SupplierModel(supplier, Transaction.ActorRef);
					}
				}
				return m_SupplierCard;
			}
			set
			{
				m_SupplierCard = value;
				NotifyPropertyChanged("SupplierCard");
			}
		}
		#endregion
		#endregion

		#region Summary
		public FinancialSummaryModel Summary
		{
			get
			{
				// Built once for the MatterId current at the first read. Changing MatterId later
				// does not rebuild it.
				if (m_Summary == null)
				{
					m_Summary = new MatterFinancialSummaryModel(Context, MatterId);
					m_Summary.UpdateSupplierAmount();
				}
				return m_Summary;
			}
		}
		#endregion
		#region TransDate
		public DateTime? TransDate
		{
			get
			{
				return Transaction.TransDate;
			}
			set
			{
				if (Transaction.TransDate != value)
				{
					Transaction.TransDate = value;
					NotifyPropertyChanged("TransDate");
				}
			}
		}
		#endregion

		#region InvoiceNumber
		public string InvoiceNumber
		{
			get
			{
				return Transaction.Number;
			}
			set
			{
				if (Transaction.Number != value)
				{
					Transaction.Number = value;
					NotifyPropertyChanged("InvoiceNumber");
				}
			}
		}
		#endregion

		#region Description
		public string Description
		{
			get
			{
				if (GLTransaction == null)
					return string.Empty;
				else
					return GLTransaction.Description;
			}
			set
			{
				if (GLTransaction == null)
					return;
				if (GLTransaction.Description != value)
				{
					GLTransaction.Description = value;
					NotifyPropertyChanged("Description");
				}
			}
		}
		#endregion

		#region UserDescription
		public string UserDescription
		{
			get
			{
				var description = Description;
				// Returns the text before the first delimiter, trimmed. With delimiter D, "Chairs
				// D 42" gives "Chairs". A null or empty Description gives an empty string.
				return !string.IsNullOrEmpty(description) ? description.Split(new string[] { UserDescriptionDelimeter }, System.StringSplitOptions.None).First().Trim() : string.Empty;
			}
			set
			{
				// Keeps the part after the last delimiter, with the delimiter put back in front of
				// it. For example, setting "Desk" on "Chairs D 42" produces "Desk D 42", with the
				// user part and the kept part joined by one space.
				var systemDescription = string.Empty;
				if (!string.IsNullOrEmpty(Description))
				{
					var descriptions = Description.Split(new string[] { UserDescriptionDelimeter }, System.StringSplitOptions.None);
					if (descriptions.Length > 1)
					{
						systemDescription = UserDescriptionDelimeter + descriptions.Last();
					}
				}

				Description = string.Format("{0} {1}", string.IsNullOrEmpty(value) ? string.Empty : value, systemDescription);
			}
		}
		/// <summary>
		/// Uses the French "InvoiceNumber" resource, preceded by "/ ", when that text appears after
		/// the first character of Description. Otherwise it uses the English resource. Description
		/// must be non-null here.
		/// </summary>
		private string UserDescriptionDelimeter
		{
			get
			{
				var rsInvoiceNoFr = CoreStrings.ResourceManager.GetString("InvoiceNumber", System.Globalization.CultureInfo.GetCultureInfo("fr-FR"));
				if (Description.IndexOf("/ " + rsInvoiceNoFr) > 0)
				{
					return "/ " + rsInvoiceNoFr;
					
				}
				else
				{
					return "/ " + CoreStrings.ResourceManager.GetString("InvoiceNumber", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
				}
        
      }
    }
		#endregion

		#region Reference
		public string Reference
		{
			get
			{
				if (GLTransaction == null)
					return string.Empty;
				else
					return GLTransaction.Reference;
			}
			set
			{
				if (GLTransaction == null)
					return;
				if (GLTransaction.Reference != value)
				{
					GLTransaction.Reference = value;
					NotifyPropertyChanged("Reference");
				}
			}
		}
		#endregion

		#region Banks
		public int SelectedBank
		{
			get
			{
				// The bank is the subledger's MainAccountId. Save later overwrites it with the
				// account of the first rebuilt GL posting.
				return ((SubLedgerTransaction)Transaction).MainAccountId;
			}
			set
			{
				if (((SubLedgerTransaction)Transaction).MainAccountId != value)
				{
					((SubLedgerTransaction)Transaction).MainAccountId = value;
					NotifyPropertyChanged("SelectedBank");
				}
			}
		}

		public Dictionary<int, string> Banks
		{
			get
			{
				if (m_Banks == null)
				{
					// The banks are loaded once. For a purchase with payment, a MainAccountId that
					// is not among them is replaced by the bank whose name sorts first. For
					// example, with {7:"B", 3:"A"} and 0 selected, account 3 is chosen.
					m_Banks = BTGL.GetBanks(Context, true);
					if (IsPurchaseAndPayment && m_Banks.Any() && !m_Banks.Any(x => x.Key == SelectedBank))
						SelectedBank = m_Banks.OrderBy(x => x.Value).First().Key;
				}

				return m_Banks;
			}
			set
			{
				if (m_Banks != value)
				{
					m_Banks = value;
				}
			}
		}
		#endregion

		#region TransMode
		public SubLedgerTransactionMode TransMode
		{
			get
			{
				return ((SubLedgerTransaction)Transaction).TransMode;
			}
			set
			{
				if (((SubLedgerTransaction)Transaction).TransMode != value)
				{
					((SubLedgerTransaction)Transaction).TransMode = value;
					NotifyPropertyChanged("TransMode");
				}
			}
		}
		#endregion

		#region TransModeAvailable
		/// <summary>
		/// Built once, from IsPurchaseAndPayment at the first read. Payment modes are offered when
		/// payment is included; otherwise Invoice is the only mode.
		/// </summary>
		public List<SubLedgerTransactionMode> TransModeAvailable
		{
			get
			{
				if (m_TransModeAvailable == null)
				{
					m_TransModeAvailable = new List<SubLedgerTransactionMode>();
					if (IsPurchaseAndPayment)
					{
						m_TransModeAvailable.Add(SubLedgerTransactionMode.Check);
						m_TransModeAvailable.Add(SubLedgerTransactionMode.DebitCard);
						m_TransModeAvailable.Add(SubLedgerTransactionMode.CreditCard);
						m_TransModeAvailable.Add(SubLedgerTransactionMode.PayPal);
						m_TransModeAvailable.Add(SubLedgerTransactionMode.Interac);
						m_TransModeAvailable.Add(SubLedgerTransactionMode.EFT);
						m_TransModeAvailable.Add(SubLedgerTransactionMode.Electronic);
					}
					else
					{
						m_TransModeAvailable.Add(SubLedgerTransactionMode.Invoice);
					}
				}

				return m_TransModeAvailable;
			}
		}
		#endregion

		#region MatterId
		public int MatterId
		{
			get
			{
				return Transaction.MatterId;
			}
			set
			{
				if (Transaction.MatterId != value)
				{
					Transaction.MatterId = value;
					// The cached supplier card is dropped so that the next read builds it again.
					SupplierCard = null;
					NotifyPropertyChanged("MatterId");
				}
			}
		}
		#endregion

		#region Matter
		public Matter MatterRef
		{
			get
			{
				return Transaction.MatterRef;
			}
		}
		#endregion

		#region TemplateId
		public int? TemplateId
		{
			get
			{
				return m_TemplateId;
			}
			set
			{
				if (m_TemplateId != value)
				{
					m_TemplateId = value;
					NotifyPropertyChanged("TemplateId");
				}
			}
		}
		#endregion

		#region Postings
		public PostingCollectionModel Postings
		{
			get
			{
				// Stays null while there is no GL transaction. The tracker is paused so that
				// wrapping the postings does not mark the GL transaction dirty. The handlers
				// attached here are detached in DetachData and, for a while, in StripPostings.
				if (m_Postings == null && GLTransaction != null)
				{
					GLTransaction.Tracker.Pause();
					m_Postings = new PostingCollectionModel(GLTransaction.Postings, GLTransaction.Id);
					m_Postings.CollectionItemModified += m_Postings_CollectionItemModified;
					m_Postings.CollectionChanged += Postings_CollectionChanged;
					GLTransaction.Tracker.Resume();
				}
				return m_Postings;
			}
		}
		#endregion

		#region TPSTaxAmount
		public decimal? TPSTaxAmount
		{
			get
			{
				// Filled from CalculateTaxes on the first read. Because CalculateTaxes returns 0
				// rather than null, the value is then cached even when no tax applies.
				if (!m_TPSTaxAmount.HasValue)
					m_TPSTaxAmount = CalculateTaxes();
				return m_TPSTaxAmount;
			}
			set
			{
				if (m_TPSTaxAmount != value)
				{
					m_TPSTaxAmount = value;
					// Marks the GL transaction so that IsDirty reports a hand-typed tax.
					// GLTransaction must exist when this setter runs.
					GLTransaction.IsDirty = true;
					NotifyPropertyChanged("TPSTaxAmount");
					NotifyPropertyChanged("TotalWithTax");
				}
			}
		}
		#endregion

		#region TVQTaxAmount
		public decimal? TVQTaxAmount
		{
			get
			{
				if (!m_TVQTaxAmount.HasValue)
					m_TVQTaxAmount = CalculateTaxes(false);
				return m_TVQTaxAmount;
			}
			set
			{
				if (m_TVQTaxAmount != value)
				{
					m_TVQTaxAmount = value;
					GLTransaction.IsDirty = true;
					NotifyPropertyChanged("TVQTaxAmount");
					NotifyPropertyChanged("TotalWithTax");
				}
			}
		}
		#endregion

		#region TotalWithTax
		public decimal TotalWithTax
		{
			get
			{
				// Both getters always fill their caches, so Value cannot be null here. For
				// example, 100 + 5 + 9.975 = 114.975.
				return TotalBeforeTax + TPSTaxAmount.Value + TVQTaxAmount.Value;
			}
		}
		#endregion

		#region TotalBeforeTax
		public decimal TotalBeforeTax
		{
			get
			{
				if (!m_TotalBeforeTax.HasValue)
					m_TotalBeforeTax = Postings != null ? Postings.Sum(x => x.AsDebit) : 0;
				return m_TotalBeforeTax.Value;
			}
		}
		#endregion

		#region CustomersReturn
		public decimal CustomersReturn
		{
			get
			{
				return TotalBeforeTax;
			}
		}
		#endregion

		#region IsCheckMode
		public bool IsCheckMode
		{
			get { return TransMode == SubLedgerTransactionMode.Check; }
		}
		#endregion

		#region ProduceCheckOnSave
		public bool ProduceCheckOnSave
		{
			get
			{
				// Reads false whenever the transaction is not a new Check purchase with payment,
				// whatever the stored choice.
				return m_ProduceCheckOnSave && CanProduceCheckOnSave;
			}
			set
			{
				if (m_ProduceCheckOnSave != value)
				{
					m_ProduceCheckOnSave = value;
					NotifyPropertyChanged("ProduceCheckOnSave");
				}
			}
		}
		#endregion

		#region CanProduceCheckOnSave
		public bool CanProduceCheckOnSave
		{
			get
			{
				// CanProduceCheckOnSave and CanPrintCheckNow differ only in IsNew: a check is
				// produced during the first save and printed afterwards.
				return IsNew && IsPurchaseAndPayment && TransMode == SubLedgerTransactionMode.Check;
			}
		}
		#endregion

		#region CanPrintCheckNow
		public bool CanPrintCheckNow
		{
			get
			{
				return !IsNew && IsPurchaseAndPayment && TransMode == SubLedgerTransactionMode.Check;
			}
		}
		#endregion

		#region PrintCheckLabel
		public string PrintCheckLabel
		{
			get
			{
				// A new transaction shows no label. A saved one shows "#" with the check number,
				// or a prompt to assign one when there is no check or number yet.
				if (!IsNew)
				{
					if (Transaction.Check == null || string.IsNullOrEmpty(Transaction.Check.Number))
					{
						return ModelStrings.TxtAssignNumber;
					}
					else
					{
						return "#" + Transaction.Check.Number;
					}
				}
				else
					return "";
			}
		}
		#endregion

		#region GetCheck
		public CheckInfo GetCheck()
		{
			// Creates the check info on the first request and stores it on the transaction, so
			// later calls return the same object.
			var check = Transaction.Check;
			if (check == null)
			{
				check = Transaction.InitializeCheckInfos();
				Transaction.Check = check;
			}
			return check;
		}
		#endregion

		/// <summary>
		/// Drops all three caches, so the next reads recompute the taxes from the current lines.
		/// Any tax amount typed by hand is replaced by the computed value.
		/// </summary>
		private void RefreshTaxes()
		{
			m_TPSTaxAmount = null;
			m_TVQTaxAmount = null;
			m_TotalBeforeTax = null;
			NotifyPropertyChanged("TPSTaxAmount");
			NotifyPropertyChanged("TVQTaxAmount");
			NotifyPropertyChanged("TotalBeforeTax");
			NotifyPropertyChanged("TotalWithTax");
			NotifyPropertyChanged("CustomersReturn");
			NotifyPropertyChanged("UnallocatedValue");
		}

		void m_Postings_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			// Only amount properties reset the taxes. Edits to an account or a description leave
			// typed tax amounts alone.
			if (e.PropertyName == "Debit" || e.PropertyName == "AsDebit" || e.PropertyName == "Credit" || e.PropertyName == "AsCredit")
			{
				RefreshTaxes();
			}
		}
		private void Postings_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Adding or removing a line that carries an amount resets the cached taxes; an empty
			// line (ClearEmptyItems on save) leaves taxes typed by hand.
			if (PostingCollectionModel.ChangesAmounts(e))
			{
				m_TPSTaxAmount = null;
				m_TVQTaxAmount = null;
			}
			// The pre-tax total is always reset, because any collection change can alter the sum,
			// even when the tax amounts are kept.
			m_TotalBeforeTax = null;
			NotifyPropertyChanged("TPSTaxAmount");
			NotifyPropertyChanged("TVQTaxAmount");
			NotifyPropertyChanged("TotalBeforeTax");
			NotifyPropertyChanged("TotalWithTax");
			NotifyPropertyChanged("CustomersReturn");
			NotifyPropertyChanged("UnallocatedValue");
		}

		#region InvoicedActivities
		public ActivityCollectionModel InvoicedActivities
		{
			get
			{
				if (m_InvoicedActivities == null)
				{
					// A new transaction gets an empty collection. A saved one loads the activities
					// whose ClassIdTransaction equals this transaction's Id.
					m_Activities = new ActivityCollection(Context);

					if (!IsNew)
					{
						var criteria = new Criteria();
						criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.ClassIdTransaction, Id));

						m_Activities.Load(criteria);
					}
					m_InvoicedActivities = new ActivityCollectionModel(m_Activities);

					m_InvoicedActivities.CollectionItemModified += m_InvoicedActivities_CollectionItemModified;
					m_InvoicedActivities.CollectionChanged += m_InvoicedActivities_CollectionChanged;
				}
				return m_InvoicedActivities;
			}
		}

		void m_InvoicedActivities_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged("UnallocatedValue");
		}

		private void m_InvoicedActivities_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			NotifyPropertyChanged("UnallocatedValue");
		}
		#endregion

		#region UnallocatedValue
		public decimal UnallocatedValue
		{
			get
			{
				// The pre-tax amount not yet assigned to activities. For example, with a total of
				// 500 and activities worth 300, the result is 200.
				return TotalBeforeTax - InvoicedActivities.TotalAmount;
			}
		}
		#endregion

		#region AllowAllocation
		public bool AllowAllocation
		{
			get
			{
				return m_AllowAllocation;
			}
			set
			{
				if (m_AllowAllocation != value)
				{
					m_AllowAllocation = value;
					NotifyPropertyChanged("AllowAllocation");
				}
			}
		}
		#endregion

		#region GetTransaction()
		public GLTransaction GetTransaction()
		{
			return GLTransaction;
		}
		#endregion
		#region GetSubLedgerTransaction()
		public SubLedgerTransaction GetSubLedgerTransaction()
		{
			return Transaction;
		}
		#endregion
		#region CanEditTransaction()
		public bool CanEditTransaction
		{
			get
			{
				// Unsaved transactions can always be edited. Saved ones defer to the transaction's
				// own rule.
				return IsNew || Transaction.CanEditTransaction();
			}
		}
		#endregion

		#region GLTransactionNumber
		public string GLTransactionNumber
		{
			get { return GLTransaction != null ? GLTransaction.Number : string.Empty; }
		}
		#endregion

		#region IsTrust
		public bool IsTrust
		{
			get
			{
				return Transaction.IsTrustTransaction();
			}
		}
		#endregion

		#region InitializeFromTemplate
		/// <summary>
		/// Taxes are set up again before the excluded accounts are gathered, because the tax paid
		/// accounts come from TPSTax and TVQTax. The excluded accounts are system account 200, the
		/// template's main account and the tax paid accounts. AccountingFromTheInvoice regenerates
		/// postings on these accounts, so template lines on them are skipped.
		/// </summary>
		public void InitializeFromTemplate(SupplierPurchaseTemplateModel templateModel, decimal? amount = null)
		{
			TemplateId = templateModel.Id;
			Description = templateModel.TransactionDescription;
			TransDate = templateModel.StartingDate;
			IntitializeTaxes();
			if (IsPurchaseAndPayment)
			{
				TransMode = templateModel.TransMode;
				SelectedBank = templateModel.GLAccountId.GetValueOrDefault();
			}

			// Compte de depense interdit 
			List<int> badAccountId = new List<int>();

			// Les comptes systemes ne sont pas les bonnes refs.
			var CAPId = BTGL.GetSystemAccountId(Context, 200);
			badAccountId.Add(CAPId);

			badAccountId.Add(templateModel.GLAccountId.GetValueOrDefault());

			// Taxe system account, different.
			if (TPSTax != null)
				badAccountId.Add(TPSTax.PaidGLAccountId.GetValueOrDefault());
			if (TVQTax != null)
				badAccountId.Add(TVQTax.PaidGLAccountId.GetValueOrDefault());

			var factor = 1.0M;
			// A non-zero amount scales the template lines by amount/100. For example, with 250 the
			// factor is 2.5, and a template debit of 40 becomes 100. With null or 0, the lines are
			// copied as they are.
			if (amount.GetValueOrDefault() != 0)
				factor = amount.GetValueOrDefault() / 100M;
			Postings.Clear();
			foreach (PostingTemplateCollectionItemModel posting in (Collection<PostingTemplateCollectionItemModel>)templateModel.Postings)
			{
				if (!badAccountId.Contains(posting.AccountId))
				{
					var postingTemplateItem = new GLPosting(Context) { AccountId = posting.AccountId, InfoBureauId = posting.InfoBureauId.GetValueOrDefault(), Credit = (posting.Credit.GetValueOrDefault())*factor, Debit = (posting.Debit.GetValueOrDefault())*factor };

					var newItem = new PostingCollectionItemModel(postingTemplateItem);
					Postings.Add(newItem);
				}
			}
			// Resets the taxes after the lines are rebuilt, so they are computed from the new
			// total and tax group.
			RefreshTaxes();
		}
		#endregion

		#region GetDocumentsCount
		public long GetDocumentsCount()
		{
			// Counts the documents attached to this transaction's ClassId and Id whose DocSource
			// is "WEB".
			var domumensts = new JaltetroDocCollection(Context);
			var criteria = new Criteria();
			criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ClassId, ClassId));
			criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.DataId, Id));
			criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.DocSource, "WEB"));

			return domumensts.QueryCount(criteria);
		}
		#endregion

		protected override void AttachData()
		{
			base.AttachData();
			// Only saved transactions carry generated lines to strip. Passing null to
			// NotifyPropertyChanged refreshes every bound property afterwards.
			if (!IsNew && Transaction != null)
			{
				StripPostings();
			}
			NotifyPropertyChanged(null);
		}

		/// <summary>
		/// Retirer les entrées de comptabilité qui viennent automatiquement des factures.
		/// </summary>
		public void StripPostings()
		{
			// Reverses AccountingFromTheInvoice on a loaded transaction. The handlers are detached
			// so that removing tax lines does not reset the tax amounts recovered below. The
			// tracker is paused so that the stripping is not counted as a user edit.
			var systemAccount = GetSupplierSystemAccountId();
			GLTransaction.Tracker.Pause();
			Postings.CollectionItemModified -= m_Postings_CollectionItemModified;
			Postings.CollectionChanged -= Postings_CollectionChanged;

			// Rechercher les comptes suplleirs
			PostingCollectionItemModel posting = null;
			// In Invoice mode the counter-entry is on the supplier system account; in other modes
			// it is on the bank. Only the first matching line is removed.
			if (TransMode == SubLedgerTransactionMode.Invoice)
			{
				posting = Postings.FirstOrDefault(x => x.AccountId == systemAccount.GetValueOrDefault());
			}
			else
			{
				posting = Postings.FirstOrDefault(x => x.AccountId == SelectedBank);
			}

			if (posting != null && (posting.AccountId == SelectedBank || posting.AccountId == systemAccount.GetValueOrDefault()))
			{
				Postings.Remove(posting);
			}

			if (Transaction.Taxes != null)
			{
				// Iterates over a copy, so lines can be removed from Postings inside the loop.
				foreach (var posting2 in Postings.ToList())
				{
					// Retrieve right taxes
					var taxDetails = Transaction.Taxes.Taxes.FirstOrDefault(x =>
					{
						var tax = x.GetTax(Context);
						return tax != null
							&& tax.PaidGLAccountId == posting2.AccountId
							&& tax.SystemId != Classes.TaxSystemId.NoTax
							&& x.ComputedTax == posting2.AsDebit;
					});
					if (taxDetails != null)
					{
						Postings.Remove(posting2);
						if (taxDetails.GetTax(Context).SystemId.IsGSTOrHST())
						{
							// The stored amount is recovered as Debit minus Credit. GST or HST
							// taxes fill the TPS slot; every other tax fills the TVQ slot.
							m_TPSTaxAmount = posting2.Debit - posting2.Credit;
							m_TPSTax = taxDetails.GetTax(Context);
						}
						else
						{
							m_TVQTaxAmount = posting2.Debit - posting2.Credit;
							m_TVQTax = taxDetails.GetTax(Context);
						}
					}
				}
			}

			Postings.CollectionItemModified += m_Postings_CollectionItemModified;
			Postings.CollectionChanged += Postings_CollectionChanged;
			GLTransaction.Tracker.Resume();
		}

		protected override void DetachData()
		{
			// Clears the cached views, unsubscribes the handlers and drops the collection models,
			// so the next data attached to the model rebuilds them.
			base.DetachData();
			m_SupplierTransaction = null;
			m_GLTransaction = null;
			if (m_Postings != null)
			{
				m_Postings.CollectionItemModified -= m_Postings_CollectionItemModified;
				m_Postings.CollectionChanged -= Postings_CollectionChanged;
			}
			m_Postings = null;
			if (m_InvoicedActivities != null)
				m_InvoicedActivities.CollectionItemModified -= m_InvoicedActivities_CollectionItemModified;
			m_InvoicedActivities = null;
		}

		#region -BusinessObject-
		#region Save
		public override Status Save()
		{
			int units = 1;

			// Empty lines are removed first so they do not reach the checks. As noted in the
			// posting handler, this does not reset typed taxes.
			Postings.ClearEmptyItems();

			// Stores the tax details before IsValid rebuilds the GL postings.
			SetTaxes();
			if (!IsValid())
				return Status.Error;
			else
			{
				((SubLedgerTransaction)Transaction).MainAccountId = GLTransaction.Postings.First().AccountId;
				((SubLedgerTransaction)Transaction).Description = UserDescription;
				((SubLedgerTransaction)Transaction).Reference = GLTransaction.Reference;
				if (GLTransaction.IsDirty)
					Data.Tracker.IsDirty = true;
				// A result of 0 means success. Activities and the template are updated only after
				// a successful save.
				var result = base.Save();
				if (result == 0 && m_Activities != null)
				{
					// Each allocated activity is linked to the saved transaction, gets a quantity
					// of 1 and, when a default Done classification exists, takes that state.
					var classification = BTActivity.GetDefaultStatusClassification(Context, ActivityStatusIds.Done);
					foreach (Activity activity in (Collection<Activity>)m_Activities)
					{
						activity.SrcTransId = Data.Id;
						activity.Quantity = units;
						if (classification != null)
							activity.ActivityStateId = classification.Id;
					}
					result = m_Activities.Save();
				}

				// The template's last date becomes this transaction's date, and its next starting
				// date is computed from that last date.
				if (result == 0 && TransDate.HasValue && TemplateId.GetValueOrDefault() != 0)
				{
					var financialTemplate = Singleton<FinancialTemplateCreator>.Instance.Create(TemplateId.Value, Context);
					if (financialTemplate != null)
					{
						var supplierFinancialTemplate = new SupplierPurchaseTemplateModel(financialTemplate);
						supplierFinancialTemplate.LastTransactionDate = TransDate.Value;
						supplierFinancialTemplate.StartingDate = supplierFinancialTemplate.LastTransactionDate;
						supplierFinancialTemplate.StartingDate = supplierFinancialTemplate.ComputeNextTime();
						supplierFinancialTemplate.Save();
					}
				}

				NotifyPropertyChanged(null);
				return result;
			}
		}
		#endregion
		#region IsValid
		public override bool IsValid()
		{
			// A changed date is copied to the ledger before the trackers are paused, so the ledger
			// is saved with it. The trackers are paused so that rebuilding the postings does not
			// count as a user change. The rebuild must come before the checks, because they look
			// at the rebuilt postings.
			if(GLTransaction.TransDate != Transaction.TransDate)
			GLTransaction.TransDate = Transaction.TransDate;
			GLTransaction.Tracker.Pause();
			Transaction.Tracker.Pause();
			AccountingFromTheInvoice();
			GLTransaction.Tracker.Resume();
			Transaction.Tracker.Resume();
			// All three checks run even after one fails, so FillErrorMsg can report every error
			// together.
			var isValid = base.IsValid();
			if (!Postings.IsValid())
			{
				isValid = false;
			}
			if (!InvoicedActivities.IsValid())
			{
				isValid = false;
			}
			return isValid;
		}
		#endregion
		protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
		{
			// Bullet prefix used to indent the error lines of each collection under its name.
			const string marging = "      • ";
			base.FillErrorMsg(errors, errorLevel);
			errors.Add(Postings.GetCollectionErrorMsg(Postings.Name, marging, errorLevel));
			errors.Add(InvoicedActivities.GetCollectionErrorMsg(InvoicedActivities.Name, marging, errorLevel));
		}

		public void ValidatePostings(ValidationResult result)
		{
			// Rejects any line on system account 200, since AccountingFromTheInvoice writes that
			// account itself in Invoice mode. Otherwise the GL transaction's own posting rules
			// apply.
			var CAP = BTGL.GetSystemAccount(Context, 200);
			if (CAP != null && Postings.Any(x => x.AccountId == CAP.Id))
			{
				result.ErrorMessage = string.Format(ModelStrings.ErrAccountingPurchaseCAP, CAP.Number);
			}
			else
				GLTransaction.ValidatePostings(result);
		}
		#endregion

		#region -Private-
		#region Transaction
		internal SupplierTransaction Transaction
		{
			get
			{
				if (m_SupplierTransaction == null)
				{
					// Null when Data is not a SupplierTransaction. Once cached, it is kept until
					// DetachData.
					m_SupplierTransaction = Data as SupplierTransaction;
				}
				return m_SupplierTransaction;
			}
		}
		#endregion
		#region GLTransaction
		internal GLTransaction GLTransaction
		{
			get
			{
				if (m_GLTransaction == null)
				{
					m_GLTransaction = Transaction.GLTransactionRef;
				}
				return m_GLTransaction;
			}
		}
		#endregion
		#region IsCredit
		public bool IsCredit
		{
			get
			{
				return Transaction.TransType == SubLedgerTransactionType.Credit;
			}
		}
		#endregion

		#region CalculateTaxes
		public decimal CalculateTaxes(bool isTPS = true, decimal? postingAmount = null)
		{
			// Returns 0 when the transaction is locked, the pre-tax total is 0, the supplier or
			// its tax group is missing or NoTax, there is no date, or the GL transaction is a tax
			// rebate. The zero-total check applies even when postingAmount is given.
			if (!CanEditTransaction || TotalBeforeTax == 0 || SupplierCard == null || SupplierTaxGroup == null || SupplierTaxGroup.Type == null || SupplierTaxGroup.Type.SystemId == TaxGroupTypeId.NoTax || !TransDate.HasValue || (GLTransaction != null && GLTransaction.TransType == GLTransactionType.TaxRebate))
				return 0;

			var taxGroup = SupplierTaxGroup;

			var details = new List<TaxDetails>();
			if (postingAmount.HasValue)
			{
				// With a postingAmount, the taxes are computed on that amount instead of on the
				// total. Both use the group's rates on TransDate.
				details = taxGroup.Compute(postingAmount.Value, TransDate.Value).ToList();
			}
			else
			{
				details = taxGroup.Compute(TotalBeforeTax, TransDate.Value).ToList();
			}

			TaxDetails taxDetail = null;
			// The first GST or HST detail gives TPS, and the first other detail gives TVQ. For
			// example, with details [GST 5, QST 9.975], TPS returns 5 and TVQ returns 9.975.
			if (isTPS)
				taxDetail = details.FirstOrDefault(x => x.GetTax(Context).SystemId.IsGSTOrHST());
			else
				taxDetail = details.FirstOrDefault(x => !x.GetTax(Context).SystemId.IsGSTOrHST());
			if (taxDetail == null)
				return 0;
			else
				return taxDetail.ComputedTax.AsAmount();
		}
		#endregion

		#region AccountingFromTheInvoice
		/// <summary>
		/// Mettre en compatibilité avec les nouvelles lignes de la facture.
		/// Il s'agit d'un travail d'exéception stupide pour permettre passer à une version plus sofistiquée plus tard.
		/// Voir directement les method GL si possible.
		/// Attention, étape précaire remise facilement en question.
		/// </summary>
		private void AccountingFromTheInvoice()
		{
			// Clear All Postings.
			GLTransaction.Postings.Clear();

			// Ajouter l'entrée du fournisseur.
			if (TransMode != SubLedgerTransactionMode.Invoice)
				GLTransaction.ApplyAmount(((SubLedgerTransaction)Transaction).MainAccountRef, TotalWithTax, GLBalanceKind.Credit, true);
			else
			{
				((SubLedgerTransaction)Transaction).MainAccountRef = null;
				// In Invoice mode the main account is cleared, and the credit goes to system
				// account 200 under the matter's InfoBureauId. With payment, the credit goes to
				// the selected bank. In both cases the credit equals TotalWithTax, so it balances
				// the debits added below.
				GLTransaction.ApplyAmount(200, ((SubLedgerTransaction)Transaction).MatterRef.InfoBureauId, TotalWithTax, GLBalanceKind.Credit, true);
			}

			// Ajouter les entrées des différents comptes configurés au niveau de l'interface
			foreach (var posting in Postings.Where(x => x.AsDebit.AmountIsNotZero()))
			{
				// Lines whose AsDebit is zero are skipped. For example, lines of 100 and 50 with
				// TPS 7.5 and TVQ 14.96 give one credit of 172.46 and four debits.
				var itemResult = GLTransaction.ApplyAmount(posting.Posting.AccountRef, posting.AsDebit, GLBalanceKind.Debit, false);
				itemResult.EditedAccountDescription = posting.AccountDescription;

				// Copies the line's tax metadata onto the GL posting that was just created.
				posting.SyncTaxMetaData(itemResult);

				if (posting.InfoBureauId > 0)
				{
					// A positive InfoBureauId on the line replaces the one on the last GL posting.
					GLTransaction.Postings.Last().InfoBureauId = posting.InfoBureauId;
				}
			}

			// Ajouter les entrées des taxes si elles existent.
			if (m_TPSTax != null && m_TPSTax.PaidGLAccount != null && TPSTaxAmount.GetValueOrDefault().AmountIsNotZero())
				GLTransaction.ApplyAmount(m_TPSTax.PaidGLAccount, TPSTaxAmount.Value, GLBalanceKind.Debit, false);
			// A tax is posted only when its Tax object and paid account are known and the amount
			// is not zero.
			if (m_TVQTax != null && m_TVQTax.PaidGLAccount != null && TVQTaxAmount.GetValueOrDefault().AmountIsNotZero())
				GLTransaction.ApplyAmount(m_TVQTax.PaidGLAccount, TVQTaxAmount.Value, GLBalanceKind.Debit, false);

			// Set montant totaux
			((SubLedgerTransaction)Transaction).TotalTransAmount = TotalWithTax;
			// With payment, the whole total is recorded as paid and the balance is 0. Otherwise
			// the total stays open as the balance.
			if (m_IncludePayment)
			{
				((SubLedgerTransaction)Transaction).TotalPayAmount = TotalWithTax;
				((SubLedgerTransaction)Transaction).Balance = 0;
			}
			else
				((SubLedgerTransaction)Transaction).Balance = TotalWithTax;
		}
		#endregion

		#region -Validation-
		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();
			// The rules registered with an empty property name cover the whole object; the others
			// validate the named properties.
			ValidationManager.RegisterBR("", "SystemAccounts", ValidateSystemAccountsRule);
			ValidationManager.RegisterBR("", "TaxSystemAccount", ValidateTaxSystemAccountRule);
			ValidationManager.Register("SelectedBank", ValidateBank);
			ValidationManager.Register("InvoiceNumber", ValidateNumber);
			ValidationManager.Register("Postings", ValidatePostings);
		}

		private void ValidateBank(ValidationResult result)
		{
			// Only payment modes need a bank, because Invoice mode credits the system account.
			if (TransMode != SubLedgerTransactionMode.Invoice && ((SubLedgerTransaction)Transaction).MainAccountRef == null)
			{
				result.ErrorMessage = CoreStrings.ErrTransactionNoMainAccountRef;
			}
		}

		private void ValidateNumber(ValidationResult result)
		{
			((SubLedgerTransaction)Transaction).ValidateNumber(result);
			// The duplicate check runs only after the basic number check passes, and only for a
			// new transaction or a changed number. It uses MatterId and excludes this
			// transaction's Id.
			if (!result.HasError)
			{
				if (IsNew || Transaction.HasAttributeChanged(SubLedgerTransactionAttributes.Number))
				{
					if (BTLedgerSupplier.IsUsedInvoiceNumber(InvoiceNumber, MatterId, Id, Context))
					{
						result.ErrorLevel = 1;
						result.ErrorMessage = ModelStrings.TxtSupplierInvoiceNumberIsUsed;
					}
				}
			}
		}

		private void ValidateTaxSystemAccount(ValidationResult result)
		{
			// Only new transactions have their tax group configuration checked.
			if (IsNew && SupplierCard != null && SupplierTaxGroup != null)
			{
				if (!SupplierTaxGroup.ConfigIsValid())
				{
					result.ErrorMessage = ModelStrings.ErrNeedConfigSystemTaxAccount;
				}
			}
		}
		#endregion
		#region -Tax-
		private void SetTaxes()
		{
			if (SupplierTaxGroup != null && TransDate.HasValue)
			{
				TaxGroup taxGroup = SupplierTaxGroup;
				// The tax group is computed only to obtain the list of taxes. Each ComputedTax is
				// then replaced by the model's TPS or TVQ amount. For example, a computed 5.00
				// with 5.01 typed by hand is stored as 5.01.
				IEnumerable<TaxDetails> details = taxGroup.Compute(TotalBeforeTax, TransDate.Value);

				if (details != null)
				{
					foreach (TaxDetails detail in details)
					{
						detail.ComputedTax = detail.GetTax(Context).SystemId.IsGSTOrHST() ? TPSTaxAmount.GetValueOrDefault() : TVQTaxAmount.GetValueOrDefault();
					}

					// Tax-rebate transactions keep no tax details.
					if (GLTransaction.TransType != GLTransactionType.TaxRebate)
						Transaction.Taxes = new TaxDetailsList() { Taxes = details.ToObservableItemCollection() };
				}
			}
		}

		private int? GetSupplierSystemAccountId()
		{
			// The system account 200 is looked up for the matter's InfoBureauId. The result is
			// null when that account is not found.
			var cap = BTGL.GetSystemAccount(Context, 200, ((SubLedgerTransaction)Transaction).MatterRef.InfoBureauId);
			if (cap == null)
				return null;
			else
				return cap.Id;
		}

		/// <summary>
		/// Called from the constructor and from InitializeFromTemplate. It clears the Tax objects
		/// and leaves them empty for tax rebates.
		/// </summary>
		public void IntitializeTaxes()
		{
			m_TPSTax = null;
			m_TVQTax = null;
			if (GLTransaction != null && GLTransaction.TransType == GLTransactionType.TaxRebate)
				return;

			if (!CanEditTransaction)
			{
				// A locked transaction takes its taxes from the stored details. Without stored
				// details, TVQ becomes the NoTax tax and TPS stays empty.
				var taxDetails = Transaction.Taxes;
				if (taxDetails != null && taxDetails.Taxes != null)
				{
					var tpsDetails = taxDetails.Taxes.FirstOrDefault(x => x.GetTax(Context).SystemId.IsGSTOrHST());
					if (tpsDetails != null && tpsDetails.TaxId != 0)
					{
						m_TPSTax = Singleton<TaxCreator>.Instance.Create(tpsDetails.TaxId, Context);
					}
					var tvqDetails = taxDetails.Taxes.FirstOrDefault(x => !x.GetTax(Context).SystemId.IsGSTOrHST());
					if (tvqDetails != null && tvqDetails.TaxId != 0)
					{
						m_TVQTax = Singleton<TaxCreator>.Instance.Create(tvqDetails.TaxId, Context);
					}
				}
				else
				{
					m_TVQTax = BTTax.GetBySystemId(Classes.TaxSystemId.NoTax, Context);
					m_TPSTax = null;
				}
			}
			// Si nouvelle.
			else if (SupplierCard != null && SupplierTaxGroup != null && SupplierTaxGroup.Type != null && SupplierTaxGroup.Type.SystemId != TaxGroupTypeId.NoTax)
			{
				// An editable transaction takes the first GST or HST tax of the supplier's group
				// as TPS, and its first other tax as TVQ.
				var taxGroup = SupplierTaxGroup;
				var taxGroupItem = taxGroup.Taxes.FirstOrDefault(x => x.Tax.SystemId.IsGSTOrHST());
				if (taxGroupItem != null)
				{
					m_TPSTax = taxGroupItem.Tax;
				}
				var taxGroupItem2 = taxGroup.Taxes.FirstOrDefault(x => !x.Tax.SystemId.IsGSTOrHST());
				if (taxGroupItem2 != null)
				{
					m_TVQTax = taxGroupItem2.Tax;
				}
			}

			// A saved transaction loads its stored tax amounts. A tax with no stored detail is set
			// to 0, so it is not recomputed on the next read.
			if (!Transaction.IsNew)
			{
				if (Transaction.Taxes == null || Transaction.Taxes.Taxes == null)
					return;
				var tpsDetails = Transaction.Taxes.Taxes.FirstOrDefault(x => x.GetTax(Context).SystemId.IsGSTOrHST());
				if (tpsDetails != null)
					m_TPSTaxAmount = tpsDetails.ComputedTax;
				else
					m_TPSTaxAmount = 0;

				var tvqTax = Transaction.Taxes.Taxes.FirstOrDefault(x => !x.GetTax(Context).SystemId.IsGSTOrHST());
				if (tvqTax != null)
					m_TVQTaxAmount = tvqTax.ComputedTax;
				else
					m_TVQTaxAmount = 0;
			}
		}
		#endregion

		public void SetTaxRebateGLTransactionType()
		{
			// With this type set, CalculateTaxes returns 0, IntitializeTaxes resolves no taxes and
			// SetTaxes stores no details. Amounts that are already cached are not cleared here.
			GLTransaction.TransType = GLTransactionType.TaxRebate;
			Transaction.Taxes = null;
		}
		/// <summary>
		/// Validates the system accounts through PaymentModel's rule, applied as for a Payment
		/// transaction.
		/// </summary>
		private void ValidateSystemAccountsRule(ValidationResult x) => PaymentModel.ValidateSystemAccountsRule(x, Context, SubLedgerTransactionType.Payment);
		private void ValidateTaxSystemAccountRule(ValidationResult x) => ValidateTaxSystemAccount(x);
		#endregion
	}
}
