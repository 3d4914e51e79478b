/*
 * Models a GL transaction template with a schedule, built on TransactionTemplateModel, and keeps
 * its description, periodicity, last date, percentage flag and postings in the template's
 * AccountTransactionModelDef. Postings can be copied from a GLTransaction into a template, and
 * from the template into a TransactionModel. Save and ComputeNextTime both force the periodicity's
 * calculation method to NextCalendarDay before calling the base, and Save first removes empty
 * posting rows. Validation requires debits to equal credits and, in percentage mode, positive
 * debits to total 100.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
	public class GLTransactionTemplateModel : TransactionTemplateModel
	{
		/// <summary>
		/// Created lazily over the definition's postings and released in DetachData.
		/// </summary>
		PostingTemplateCollectionModel m_Postings;

		public GLTransactionTemplateModel(FinancialTemplate model) : base(model)
		{
			// Only new templates get these defaults: Frequencies 1, PeriodicityType Days and a
			// start of now.
			if (IsNew)
			{
				Frequencies = 1;
				StartingDate = System.DateTime.Now;
				PeriodicityType = PeriodictyType.Days;
			}
			// Copied once from the FinancialTemplate when the model is built.
			AvailableInfoBureaux = model.AvailableInfoBureaux;
		}

		public IEnumerable<KeyValuePair<int, string>> AvailableInfoBureaux
		{ get; set; }

		/// <summary>
		/// The transaction description.
		/// </summary>
		public override string TransactionDescription
		{
			get { return GLTransactionTemplateMetaData.Description; }
			set
			{
				if (GLTransactionTemplateMetaData.Description != value)
				{
					GLTransactionTemplateMetaData.Description = value;
					NotifyPropertyChanged();
				}
			}
		}

		/// <summary>
		/// The periodicity id.
		/// </summary>
		public override int PeriodicityId
		{
			get { return GLTransactionTemplateMetaData.PeriodicityId; }
			set
			{
				if (GLTransactionTemplateMetaData.PeriodicityId != value)
				{
					GLTransactionTemplateMetaData.PeriodicityId = value;
					NotifyPropertyChanged();
				}
			}
		}

		public override PostingTemplateCollectionModel Postings
		{
			get
			{
				if (m_Postings == null)
				{
					// Rows share the model's Context, which is used to load their GL accounts.
					m_Postings = new PostingTemplateCollectionModel(GLTransactionTemplateMetaData.Postings, Context);
				}
				return m_Postings;
			}
		}

		public System.DateTime? LastTransactionDate
		{
			get { return GLTransactionTemplateMetaData.LastTransactionDate; }
			set
			{
				if (GLTransactionTemplateMetaData.LastTransactionDate != value)
				{
					GLTransactionTemplateMetaData.LastTransactionDate = value;
					NotifyPropertyChanged();
				}
			}
		}

		public bool ManageByPercentage
		{
			get { return GLTransactionTemplateMetaData.ManageByPercentage; }
			set
			{
				if (GLTransactionTemplateMetaData.ManageByPercentage != value)
				{
					GLTransactionTemplateMetaData.ManageByPercentage = value;
					NotifyPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Replaces the current postings with one row per transaction posting. Each row copies the
		/// account, credit and debit, and a missing transaction date becomes now.
		/// </summary>
		public void ImportTemplateFromGLTransaction(GLTransaction transaction)
		{
			this.TransactionDescription = transaction.Description;

			this.StartingDate = transaction.TransDate ?? System.DateTime.Now;

			Postings.Clear();


			foreach (GLPosting posting in transaction.Postings)
			{
				Postings.Add(new PostingTemplateCollectionItemModel(new GLPostingMetaData()
				{
					GLAccountId = posting.AccountId,
					Credit = posting.Credit,
					Debit = posting.Debit
				}, Context));
			}

		}

		/// <summary>
		/// Builds a new Auto_Transaction template in memory from a transaction. The name is given
		/// and the description comes from the transaction; the caller must call Save to store it.
		/// </summary>
		public static GLTransactionTemplateModel GenerateTemplate(GLTransaction transaction, string templateName, Context context)
		{
			var model = new FinancialTemplate(FinancialTemplateType.Auto_Transaction, context);

			GLTransactionTemplateModel template = new GLTransactionTemplateModel(model)
			{
				NameString = templateName,
				DescriptionString = transaction.Description,
				StartingDate = transaction.TransDate ?? System.DateTime.Now
			};

			template.Postings.Clear();

			foreach (GLPosting posting in transaction.Postings)
			{
				template.Postings.Add(new PostingTemplateCollectionItemModel(new GLPostingMetaData()
				{
					GLAccountId = posting.AccountId,
					Credit = posting.Credit,
					Debit = posting.Debit
				}, context));
			}

			return template;
		}

		/// <summary>
		/// Import aux données de l'écriture.
		/// </summary>
		/// <param name="transaction"></param>
		public TransactionModel ImportTransactionFromTemplate(TransactionModel transaction)
		{
			// Overwrites the given transaction's description, date and postings, and links it back
			// through TemplateId. The same instance is returned.
			transaction.Description = this.TransactionDescription;

			transaction.TemplateId = this.Id;
			transaction.Date = this.StartingDate;

			transaction.Postings.Clear();

			foreach (var posting in this.Postings)
			{
				// Null template amounts become 0 on the new GLPosting.
				transaction.Postings.Add(new PostingCollectionItemModel(new GLPosting(Context)
				{
					AccountId = posting.AccountId,
					Credit = posting.Credit.GetValueOrDefault(),
					Debit = posting.Debit.GetValueOrDefault()
				}));
			}
			return transaction;
		}

		internal AccountTransactionModelDef GLTransactionTemplateMetaData
		{
			get { return this.FinancialTemplate.Definition as AccountTransactionModelDef; }
		}

		public override OBVATO.Core.DataObjects.Status Save()
		{
			// Rows with no account and zero debit and credit are removed before the base saves.
			this.Postings.ClearEmptyItems();
			// The stored schedule start follows StartingDate on every save.
			GLTransactionTemplateMetaData.PeriodicityStart = StartingDate;
			if(Periodicity!=null && Periodicity.Definition!=null &&
				Periodicity.Definition.CalculationMethod != DateCalculationMethods.NextCalendarDay)
			{
				Periodicity.Definition.CalculationMethod = DateCalculationMethods.NextCalendarDay;
			}
			
			return base.Save();
		}
		
		public override System.DateTime ComputeNextTime()
		{
			// Same coercion as in Save, so next dates are computed with NextCalendarDay even
			// before the template is saved.
			if (Periodicity != null && Periodicity.Definition != null &&
				Periodicity.Definition.CalculationMethod != DateCalculationMethods.NextCalendarDay)
			{
				Periodicity.Definition.CalculationMethod = DateCalculationMethods.NextCalendarDay;
			}
			return base.ComputeNextTime();
		}

		protected override void DetachData()
		{
			base.DetachData();
			if (m_Postings != null)
			{
				// Item notifications are detached first so the old collection stops reporting
				// changes once dropped.
				m_Postings.DetachItemNotification();
				m_Postings = null;
			}
		}

		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();

			ValidationManager.Register("Postings", ValidatePostings);
		}

		public void ValidatePostings(ValidationResult result)
		{
			// Null amounts count as 0; for example, debits 60 and 40 against a credit of 100
			// balance.
			decimal debitAmount = Postings.Sum(x => x.Debit.GetValueOrDefault());
			decimal creditAmount = Postings.Sum(x => x.Credit.GetValueOrDefault());

			if (!debitAmount.AmountEqual(creditAmount))
			{
				result.ErrorLevel = 1;
				result.ErrorMessage = CoreStrings.ErrTransactionPostingsBalance;
			}
			// The percentage check runs only when the balance check left no error. It sums debits
			// that pass AmountIsPositive(true) and requires exactly 100, for example 60 plus 40.
			if (!result.HasError && ManageByPercentage)
			{
				decimal totalPercent = Postings.Where(x => x.Debit.GetValueOrDefault().AmountIsPositive(true)).Sum(x => x.Debit.GetValueOrDefault());

				if (totalPercent != 100)
				{
					result.ErrorLevel = 1;
					result.ErrorMessage = ModelStrings.TxtWarnPercentage;
				}
			}
		}
	}
}
