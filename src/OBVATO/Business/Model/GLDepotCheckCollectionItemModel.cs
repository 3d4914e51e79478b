/*
 * Shows one sub-ledger transaction as a checkable row in a deposit list, deriving its description,
 * amount and payment mode from the wrapped transaction. Rows start checked. Description is
 * computed once and cached, while Amount queries linked transactions again on each read for
 * payment-type entries.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;
using System.Linq;

namespace OBVATO.Business.Model
{
	public class GLDepotCheckCollectionItemModel : BusinessObjectModel
	{
		private string m_Description;
		private bool m_IsChecked;

		public GLDepotCheckCollectionItemModel(SubLedgerTransaction trans)
			: base(trans)
		{
			// m_IsChecked starts false, so this assignment changes the value and raises an
			// IsChecked notification during construction.
			this.IsChecked = true;
		}

		public DateTime TransDate
		{
			// A missing transaction date gives default(DateTime), not null.
			get { return this.Payment.TransDate.GetValueOrDefault(); }
		}

		public string Description
		{
			get
			{
				// Cached after the first read, so later changes to the transaction are not
				// reflected in the text.
				if (m_Description == null)
				{
					if (Payment.TransType == SubLedgerTransactionType.Trust)
					{
						var trustTransactions = Payment as TrustTransaction;
						var linkedTrustTransactions = BTSubLedgerTransaction.GetLinkedTrustTransactions(trustTransactions);
						// The text is the trust type's description, then the matter number of each
						// linked trust transaction that has a matter, sorted and each joined with
						// " / ".
						m_Description = SubLedgerTransactionType.Trust.GetEnumDescription();
						
						if (linkedTrustTransactions.Count() > 0)
						{
							m_Description += " / " + string.Join(" / ", linkedTrustTransactions.Where(x => x.MatterRef != null).OrderBy(x => x.MatterRef.Number).Select(x => x.MatterRef.Number).ToArray());
						}
					}
					else if (Payment.TransType == SubLedgerTransactionType.Payment)
					{
						m_Description = Payment.ActorRef.DisplayName;
						var payments = BTSubLedgerTransaction.GetLinkedTransactions(Payment);
						// The text is the actor's name, then the distinct sorted matter numbers of
						// the linked transactions in parentheses, separated by commas. With no
						// linked transactions it ends in "()".
						m_Description += " (" + string.Join(",", payments.Select(x => x.MatterRef.Number).Distinct().OrderBy(x => x)) + ")";						
					}
					else if (Payment.TransType == SubLedgerTransactionType.Other)
					{
						if (string.IsNullOrEmpty(Payment.Reference))
						{
							m_Description = CoreStrings.TxtExternalPayment;
						}
						else
						{
							m_Description = CoreStrings.TxtExternalPayment + " / " + Payment.Reference;
						}
					}
					else
					{
						// For any other type, the text is the matter number and the client's name,
						// falling back to the supplier. If neither exists, the name stays empty
						// and the text ends in " / ".
						string name = "";

						var client = BTIntervenor.GetClient(Payment.MatterRef);
						if (client == null)
							client = BTIntervenor.GetSupplier(Payment.MatterRef);
						if (client != null)
							name = client.Actor.DisplayName;

						m_Description = Payment.MatterRef.Number + " / " + name;
					}
				}

				return m_Description;
			}
		}

		public int Sequence
		{
			get { return this.Payment.Id; }
		}

		public string Reference
		{
			get { return this.Payment.Reference; }
		}

		public decimal Amount
		{
			get
			{
				// The result is always non-negative. A trust entry without a GL transaction or
				// postings falls through to the last branch. For the last branch, a TotalPayAmount
				// of 0 with a TotalTransAmount of -150 gives 150.
				if (Payment.TransType == SubLedgerTransactionType.Trust && Payment.GLTransactionRef != null && Payment.GLTransactionRef.Postings.Any())
				{
					// provisional solution, get the value of the total deposit
					return Math.Abs(Payment.GLTransactionRef.Postings.FirstOrDefault().Credit);
				}
				else if (Payment.TransType == SubLedgerTransactionType.Payment)
				{
					var payments = BTSubLedgerTransaction.GetLinkedTransactions(Payment);
					return Math.Abs(payments.Sum(x => x.TotalPayAmount));
				}
				else
				{
					if (Payment.TotalPayAmount.AmountIsNotZero())
						return Math.Abs(Payment.TotalPayAmount);
					else
						return Math.Abs(Payment.TotalTransAmount);
				}
			}
		}

		public bool IsChecked
		{
			get { return this.m_IsChecked; }
			set
			{
				if (!this.m_IsChecked.Equals(value))
				{
					this.m_IsChecked = value;
					this.NotifyPropertyChanged("IsChecked");
				}
			}
		}

		public bool IsCash
		{
			get { return this.Payment.TransMode == SubLedgerTransactionMode.Cash; }
		}

		public string Mode
		{
			// Any mode other than cash is shown with the check description.
			get { if (this.IsCash) return SubLedgerTransactionMode.Cash.GetEnumDescription(); return SubLedgerTransactionMode.Check.GetEnumDescription(); }
		}				

		public DateTime? DepotDate
		{
			get
			{
				if (Payment.Deposit != null)
					return Payment.Deposit.TransDate;
				return default(DateTime?);
			}
		}
		/// <summary>
		/// Plain storage, set by the caller. It is not derived from the transaction and raises no
		/// notification.
		/// </summary>
		public int AccountId { get; set; }

		/// <summary>
		/// Retourne le modele de l'object métier
		/// </summary>
		public SubLedgerTransaction GetPayment()
		{
			return Payment;
		}

		protected override void AttachData()
		{
			base.AttachData();
		}

		protected override void DetachData()
		{
			base.DetachData();
		}

		internal SubLedgerTransaction Payment
		{
			get { return this.Data as SubLedgerTransaction; }
		}
	}
}
