using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Editable line of a recurring template, backed directly by a GLPostingMetaData that it
	/// changes in place.
	/// </summary>
	public class PostingTemplateCollectionItemModel : JCBaseModel, IValidationManager
	{
		GLPostingMetaData m_Posting;
		GLAccount m_AccountRef;
		Context m_Context;
		ValidationManager m_ValidationManager;

		public PostingTemplateCollectionItemModel(GLPostingMetaData posting, Context context)
		{
			m_Posting = posting;
			m_Context = context;
		}

		public string AccountNumber
		{
			get
			{
				return AccountRef != null ? AccountRef.Number : string.Empty;
			}
		}

		public int AccountId
		{
			get { return m_Posting.GLAccountId; }
			set
			{
				if (m_Posting.GLAccountId != value)
				{
					m_Posting.GLAccountId = value;
					// The cached account belongs to the old id, so it is cleared and reloaded on
					// next read.
					m_AccountRef = null;
					NotifyPropertyChanged();
					NotifyPropertyChanged("AccountRef");
					NotifyPropertyChanged("AccountNumber");
					NotifyPropertyChanged("AccountDescription");
				}
			}
		}

		public int? InfoBureauId
		{
			get { return m_Posting.InfoBureauId; }
			set
			{
				m_Posting.InfoBureauId = value;
				NotifyPropertyChanged();
			}
		}

		public GLAccount AccountRef
		{
			get
			{
				// Ids of zero or below mean no account, so no lookup is made and null is returned.
				if (m_AccountRef == null && AccountId > 0)
				{
					m_AccountRef = Singleton<GLAccountCreator>.Instance.Create(AccountId, m_Context);
				}

				return m_AccountRef;
			}
		}

		public string AccountDescription
		{
			get
			{
				return AccountRef != null ? AccountRef.Name.Value : string.Empty;
			}
		}
		/// <summary>
		/// The transaction amount, when using pourcentage, the Amount is the pourcentage.
		/// For that reason, Debit would be act as Amount but with '+-' sign.
		/// </summary>
		public decimal? Amount
		{
			get { return m_Posting.Debit; }
			set
			{
				m_Posting.Debit = value;
				// Amount shares storage with Debit, so only the Debit notification is raised.
				NotifyPropertyChanged("Debit");
			}
		}

		/// <summary>
		/// Amount debit.
		/// </summary>
		public decimal? Debit
		{
			get { return m_Posting.Debit; }

			set
			{
				m_Posting.Debit = value;
				NotifyPropertyChanged();
				NotifyPropertyChanged("CanContainCredit");
				NotifyPropertyChanged("CanContainDebit");
			}
		}

		public bool CanContainDebit
		{
			// A line may take a debit only while its credit is zero; a null credit counts as zero.
			get { return m_Posting.Credit.GetValueOrDefault() == 0m; }
		}

		/// <summary>
		/// Amount credit.
		/// </summary>
		public decimal? Credit
		{
			get { return m_Posting.Credit; }
			set
			{
				m_Posting.Credit = value;
				NotifyPropertyChanged();
				NotifyPropertyChanged("CanContainCredit");
				NotifyPropertyChanged("CanContainDebit");
			}
		}

		public bool CanContainCredit
		{
			get { return m_Posting.Debit.GetValueOrDefault() == 0m; }
		}

		/// <summary>
		///     Returns a absolute amount by debit.
		///     When the posting is a credit, the return amount is a negative number.
		/// </summary>
		public decimal AsDebit
		{
			get { return Debit.GetValueOrDefault() - Credit.GetValueOrDefault(); }
			set
			{
				// Zero or positive goes to Debit, negative to Credit as a positive number; for
				// example -25 sets Credit to 25. The other side is set to zero.
				if (value.AmountIsPositive(true)) { Debit = value; Credit = 0m; }
				else { Credit = -value; Debit = 0m; }
				NotifyPropertyChanged("AsDebit");

			}
		}

		/// <summary>
		///     Returns an absolute amount by Credit.
		///     When the posting is a credit, the return amount is a positive number.
		/// </summary>
		public decimal AsCredit
		{
			// Mirror of AsDebit: debit 10 and credit 0 gives -10.
			get { return -AsDebit; }
			set { AsDebit = -value; }
		}

		public bool IsEmpty
		{
			get { return m_Posting.GLAccountId == 0; }
		}

		public bool DoesntHaveCreditAndDebit
		{
			get { return this.m_Posting.Debit.GetValueOrDefault().AmountIsZero() && this.m_Posting.Credit.GetValueOrDefault().AmountIsZero(); }
		}

		public void LinkToNewAccount(GLAccount account)
		{
			// Like AccountId, this clears the cached account so AccountRef reloads on next read.
			m_Posting.GLAccountId = account.Id;
			m_AccountRef = null;
			this.NotifyPropertyChanged("AccountNumber");
			this.NotifyPropertyChanged("AccountDescription");
		}

		internal GLPostingMetaData Posting
		{
			get { return m_Posting; }
		}

		public bool IsValid()
		{
			return true;
		}

		public ValidationManager ValidationManager
		{
			get
			{
				if (m_ValidationManager == null)
				{
					m_ValidationManager = new ValidationManager();
				}
				return m_ValidationManager;
			}
		}
	}

	public class PostingTemplateCollectionModel : BusinessObjectCollectionModel<PostingTemplateCollectionItemModel, GLPostingMetaData>
	{
		Context m_Context;

		public PostingTemplateCollectionModel(ObservableItemCollection<GLPostingMetaData> postings, Context context) : base(postings)
		{
			m_Context = context;
			this.InitializeCollection();
		}

		protected override PostingTemplateCollectionItemModel CreateItem(GLPostingMetaData sourceItem)
		{
			return new PostingTemplateCollectionItemModel(sourceItem, m_Context);
		}

		protected override GLPostingMetaData GetSourceItem(PostingTemplateCollectionItemModel item)
		{
			return item.Posting;
		}


		public override string Name
		{
			get { return "Posting"; }
		}

		public decimal? GetCreditAmount()
		{
			// Null amounts are skipped by the nullable Sum, and an empty collection gives zero.
			return (from x in this select x.Credit).Sum();
		}

		public decimal? GetDebitAmount()
		{
			return (from x in this select x.Debit).Sum();
		}

		public void ClearEmptyItems()
		{
			// Items are gathered first because removing them while enumerating the collection
			// would throw.
			List<PostingTemplateCollectionItemModel> toClear = new List<PostingTemplateCollectionItemModel>();

			foreach (PostingTemplateCollectionItemModel item in this)
			{
				// A row is removed only when it has no account and no amount; a row with an amount
				// but no account is kept.
				if (item.AccountId == 0 && item.DoesntHaveCreditAndDebit)
				{
					toClear.Add(item);
				}
			}

			foreach (PostingTemplateCollectionItemModel item in toClear)
			{
				this.Remove(item);
			}
		}

		public bool ContainEmptyRow
		{
			get { return (from x in this where x.IsEmpty select x).Any(); }
		}
	}
}
