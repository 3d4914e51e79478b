/*
 * Collects the settings used to set up an office entity: contact details, numbering sequences, tax
 * numbers, financial year dates, payment account codes, invoice, statement and cheque print
 * options, employees, and lists of bank, trust and credit card accounts.
 * InitializeEntityData.UpdateFrom overwrites a stored instance with the values of a newer one.
 * Scalar fields and the DefaultFolders and Employees lists are assigned directly. The three
 * account lists are instead passed to SyncFrom, matched on AccountNumber. The account classes
 * convert both ways with GLAccount: a constructor reads the account's number, name and subcategory
 * metadata, and UpdateAccount writes the name and metadata back.
 */
using OBVATO.Core.EmailManager;
using OBVATO.Core.Infrastructure;
using OBVATO.Core.Infrastructure.Configuration;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Plain settings holder whose only behaviour is UpdateFrom; every other member is an
	/// auto-property with no validation, so ranges and formats are not checked here.
	/// </summary>
	public class InitializeEntityData
	{
		public string OfficeActorName { get; set; }
		public string OfficeActorAdress { get; set; }
		public string OfficeActorCity { get; set; }
		public string OfficeActorPostalCode { get; set; }
		public string OfficeActorPhone { get; set; }
		public string OfficeActorFax { get; set; }
		public string OfficeActorEmail { get; set; }
		public string OfficeActorJurisDistrict { get; set; }
		public string OfficeCivilCode { get; set; }
		public string OfficePenalCode { get; set; }

		public bool UniqueMatterSequence { get; set; }
		public int ClientSequenceStart { get; set; }
		public int ClientSequenceLength { get; set; }
		public int MatterSequenceStart { get; set; }
		public int MatterSequenceLength { get; set; }
		public int InvoiceSequenceStart { get; set; }
		public int InvoiceSequenceLength { get; set; }
		public List<string> DefaultFolders { get; set; }

		public List<InitializeEntityBankAccountData> BankAccounts { get; set; }
		public List<InitializeEntityBankAccountData> ThrustAccounts { get; set; }
		public List<InitializeEntityCreditCardData> CreditCards { get; set; }

		public string OfficeActorTpsNo { get; set; }
		public string OfficeActorTvqNo { get; set; }

		/// <summary>
		/// The three financial year dates are nullable, so an unset date stays null rather than
		/// defaulting to DateTime.MinValue.
		/// </summary>
		public DateTime? FinancialYearStart { get; set; }
		public DateTime? FinancialYearEnd { get; set; }
		public DateTime? FinancialYearConversion { get; set; }

		public string TransfertAccountCode { get; set; }
		public string InteractAccountCode { get; set; }
		public string MasterCardAccountCode { get; set; }
		public string VisaAccountCode { get; set; }
		public string OtherAccountCode { get; set; }

		public int InvoiceTemplateId { get; set; }
		public bool InvoicePrintFeeAmount { get; set; }
		public bool InvoicePrintZero { get; set; }
		public bool InvoicePrintEmployeeInitial { get; set; }
		public bool InvoicePrintActivityTime { get; set; }
		public bool InvoicePrintTotalTime { get; set; }
		public bool InvoicePrintCity { get; set; }
		public bool InvoicePreviousBalanceToday { get; set; }
		public bool InvoicePrintFeeBreakdown { get; set; }
		public bool InvoicePrintFeeAndOutlayCumulative { get; set; }
		public bool InvoicePrintPreviousBalance { get; set; }
		public bool InvoicePrintAdvanceAmount { get; set; }		
		public bool InvoicePrintFeeDate { get; set; }
		public bool InvoicePrintOutlayDate { get; set; }
		public bool InvoiceShowPayersVentilation { get; set; }
		public bool InvoiceGeneratePerPayers { get; set; }
		public string InvoiceMessage { get; set; }

		public int AccountStatementTemplateId { get; set; }
		public bool AccountStatementExcludePaidInvoice { get; set; }
		public bool AccountStatementSavePdfCopyInMatter { get; set; }
		public bool AccountStatementAddMentionInFinancialMatter { get; set; }
		public bool AccountStatementCalculateAmountOfInterestDueToSeizure { get; set; }
		public bool AccountStatementCalculateInterestFromInvoiceDateIfHasExpired { get; set; }
		public bool AccountStatementStatementByClient { get; set; }
		public bool AccountStatementPrintCumulativeBalance { get; set; }
		public bool AccountStatementPrintHeading { get; set; }
		public int CheckTemplateId { get; set; }
		public int CheckTrustTemplateId { get; set; }
		public string CheckPrintDateFormat { get; set; }
		public bool CheckPrintCheckNumber { get; set; }
		public bool CheckPrintDateIndicators { get; set; }
		public bool CheckPrintReference { get; set; }


		public List<InitializeEntityEmployeeData> Employees { get; set; }

		public decimal AccountStatementAnnualInterestRate { get; set; }
		public int AccountStatementDaysToPaidInvoice { get; set; }
		public string AccountStatementTemplateMessageTitle  { get; set; }

		/// <summary>
		/// newData must not be null, since every line dereferences it. After the call,
		/// DefaultFolders and Employees refer to the same list objects as newData, so later changes
		/// to either instance's lists are seen by both. Values are copied even when null or zero;
		/// there is no "keep old value if missing" rule.
		/// </summary>
		internal void UpdateFrom(InitializeEntityData newData)
		{
			this.OfficeActorName = newData.OfficeActorName;
			this.OfficeActorAdress = newData.OfficeActorAdress;
			this.OfficeActorCity = newData.OfficeActorCity;
			this.OfficeActorPostalCode = newData.OfficeActorPostalCode;
			this.OfficeActorPhone = newData.OfficeActorPhone;
			this.OfficeActorFax = newData.OfficeActorFax;
			this.OfficeActorEmail = newData.OfficeActorEmail;
			this.OfficeActorJurisDistrict = newData.OfficeActorJurisDistrict;
			this.OfficeCivilCode = newData.OfficeCivilCode;
			this.OfficePenalCode = newData.OfficePenalCode;

			this.UniqueMatterSequence = newData.UniqueMatterSequence;
			this.ClientSequenceStart = newData.ClientSequenceStart;
			this.ClientSequenceLength = newData.ClientSequenceLength;
			this.MatterSequenceStart = newData.MatterSequenceStart;
			this.MatterSequenceLength = newData.MatterSequenceLength;
			this.InvoiceSequenceStart = newData.InvoiceSequenceStart;
			this.InvoiceSequenceLength = newData.InvoiceSequenceLength;
			this.DefaultFolders = newData.DefaultFolders;

			this.OfficeActorTpsNo = newData.OfficeActorTpsNo;
			this.OfficeActorTvqNo = newData.OfficeActorTvqNo;

			this.FinancialYearStart = newData.FinancialYearStart;
			this.FinancialYearEnd = newData.FinancialYearEnd;
			this.FinancialYearConversion = newData.FinancialYearConversion;

			this.TransfertAccountCode = newData.TransfertAccountCode;
			this.InteractAccountCode = newData.InteractAccountCode;
			this.MasterCardAccountCode = newData.MasterCardAccountCode;
			this.VisaAccountCode = newData.VisaAccountCode;
			this.OtherAccountCode = newData.OtherAccountCode;
			this.InvoiceTemplateId = newData.InvoiceTemplateId;
			this.InvoicePrintFeeAmount = newData.InvoicePrintFeeAmount;
			this.InvoicePrintZero = newData.InvoicePrintZero;
			this.InvoicePrintEmployeeInitial = newData.InvoicePrintEmployeeInitial;
			this.InvoicePrintActivityTime = newData.InvoicePrintActivityTime;
			this.InvoicePrintTotalTime = newData.InvoicePrintTotalTime;
			this.InvoicePrintCity = newData.InvoicePrintCity;
			this.InvoicePreviousBalanceToday = newData.InvoicePreviousBalanceToday;
			this.InvoicePrintFeeBreakdown = newData.InvoicePrintFeeBreakdown;
			this.InvoicePrintFeeAndOutlayCumulative = newData.InvoicePrintFeeAndOutlayCumulative;
			this.InvoicePrintPreviousBalance = newData.InvoicePrintPreviousBalance;
			this.InvoicePrintAdvanceAmount = newData.InvoicePrintAdvanceAmount;
			this.InvoicePrintFeeDate = newData.InvoicePrintFeeDate;
			this.InvoicePrintOutlayDate = newData.InvoicePrintOutlayDate;
			this.InvoiceShowPayersVentilation = newData.InvoiceShowPayersVentilation;
			this.InvoiceGeneratePerPayers = newData.InvoiceGeneratePerPayers;
			this.InvoiceMessage = newData.InvoiceMessage;

			this.AccountStatementTemplateId = newData.AccountStatementTemplateId;
			this.AccountStatementExcludePaidInvoice = newData.AccountStatementExcludePaidInvoice;
			this.AccountStatementSavePdfCopyInMatter = newData.AccountStatementSavePdfCopyInMatter;
			this.AccountStatementAddMentionInFinancialMatter = newData.AccountStatementAddMentionInFinancialMatter;
			this.AccountStatementCalculateAmountOfInterestDueToSeizure = newData.AccountStatementCalculateAmountOfInterestDueToSeizure;
			this.AccountStatementCalculateInterestFromInvoiceDateIfHasExpired = newData.AccountStatementCalculateInterestFromInvoiceDateIfHasExpired;
			this.AccountStatementStatementByClient = newData.AccountStatementStatementByClient;
			this.AccountStatementPrintCumulativeBalance = newData.AccountStatementPrintCumulativeBalance;
			this.AccountStatementPrintHeading = newData.AccountStatementPrintHeading;
			this.CheckTemplateId = newData.CheckTemplateId;
			this.CheckTrustTemplateId = newData.CheckTrustTemplateId;
			this.CheckPrintDateFormat = newData.CheckPrintDateFormat;
			this.CheckPrintCheckNumber = newData.CheckPrintCheckNumber;
			this.CheckPrintDateIndicators = newData.CheckPrintDateIndicators;
			this.CheckPrintReference = newData.CheckPrintReference;

			this.Employees = newData.Employees;
			this.AccountStatementAnnualInterestRate = newData.AccountStatementAnnualInterestRate;
			this.AccountStatementDaysToPaidInvoice = newData.AccountStatementDaysToPaidInvoice;
			this.AccountStatementTemplateMessageTitle = newData.AccountStatementTemplateMessageTitle;

			// Bank accounts are synced only when both lists exist. If this instance has a null
			// list, the incoming accounts are ignored and the list stays null; if newData's list
			// is null, the stored list is left as it was rather than cleared.
			if (newData.BankAccounts != null && this.BankAccounts != null)
			{
				// Entries are paired by AccountNumber. The copy action leaves AccountNumber alone
				// because it is the match key, and updates only the institution, transit and folio
				// fields. For example, a stored entry and an incoming entry that share an account
				// number but have different folios end with the incoming folio.
				this.BankAccounts.SyncFrom(newData.BankAccounts, 
					(src, dest) => dest.AccountNumber == src.AccountNumber,
					(src, dest) => 
					{
						dest.InstitutionName = src.InstitutionName;
						dest.InstitutionNumber = src.InstitutionNumber;
						dest.TransitNumber = src.TransitNumber;
						dest.Folio = src.Folio;
					});
			}

			// Trust accounts use the same element type, key and copy action as bank accounts, and
			// the same null rule applies to either list.
			if (newData.ThrustAccounts != null && this.ThrustAccounts != null)
			{
				this.ThrustAccounts.SyncFrom(newData.ThrustAccounts,
					(src, dest) => dest.AccountNumber == src.AccountNumber,
					(src, dest) =>
					{
						dest.InstitutionName = src.InstitutionName;
						dest.InstitutionNumber = src.InstitutionNumber;
						dest.TransitNumber = src.TransitNumber;
						dest.Folio = src.Folio;
					});
			}

			// Credit cards are also matched on AccountNumber, but the copy action moves
			// InstitutionName, CardNumber and OwnerName instead of bank routing fields.
			if (newData.CreditCards != null && this.CreditCards != null)
			{
				this.CreditCards.SyncFrom(newData.CreditCards,
					(src, dest) => dest.AccountNumber == src.AccountNumber,
					(src, dest) =>
					{
						dest.InstitutionName = src.InstitutionName;
						dest.CardNumber = src.CardNumber;
						dest.OwnerName = src.OwnerName;
					});
			}
		}
	}

	/// <summary>
	/// Bank or trust account settings that can be built from a GLAccount and written back to one.
	/// AccountNumber is the identity used when lists are synced.
	/// </summary>
	public class InitializeEntityBankAccountData
	{
		/// <summary>
		/// Leaves every property null; the caller fills them in.
		/// </summary>
		public InitializeEntityBankAccountData()
		{

		}

		/// <summary>
		/// account and account.Name must be non-null. TransitNumber comes from SuccursalNumber and
		/// InstitutionNumber from BankNumber. If the metadata is not a BankAccountInfo, those
		/// fields and Folio stay null, and only the number and name are filled.
		/// </summary>
		public InitializeEntityBankAccountData(OBVATO.Core.DataObjects.GLAccount account)
		{
			this.AccountNumber = account.Number;
			this.InstitutionName = account.Name.Value;
			if (account.SubCategoryMetaData is BankAccountInfo meta)
			{
				this.TransitNumber = meta.SuccursalNumber;
				this.InstitutionNumber = meta.BankNumber;
				this.Folio = meta.Folio;
			}
		}

		/// <summary>
		/// Writes InstitutionName as both the "fr" and "en" name values, so both languages end up
		/// identical. AccountNumber is never written back, so the account's number is unchanged.
		/// When the metadata is not a BankAccountInfo, only the name is updated; nothing is
		/// created.
		/// </summary>
		public void UpdateAccount(OBVATO.Core.DataObjects.GLAccount account)
		{
			account.Name.SetValuesFrom(new Dictionary<string, string>() { { "fr", InstitutionName }, { "en", InstitutionName } });
			if (account.SubCategoryMetaData is BankAccountInfo meta)
			{
				meta.SuccursalNumber = this.TransitNumber;
				meta.BankNumber = this.InstitutionNumber;
				meta.Folio = this.Folio;
			}
		}

		public string InstitutionName { get; set; }
		public string TransitNumber { get; set; }
		public string InstitutionNumber { get; set; }
		public string Folio { get; set; }
		public string AccountNumber { get; set; }
	}

	/// <summary>
	/// Credit card counterpart of the bank account data. AccountNumber is again the key used by
	/// UpdateFrom.
	/// </summary>
	public class InitializeEntityCreditCardData
	{
		public InitializeEntityCreditCardData()
		{

		}

		/// <summary>
		/// Reads the card number and holder from CreditCardAccountInfo metadata, where the holder
		/// is stored as Entitled. With other metadata, CardNumber and OwnerName stay null while the
		/// number and name are still read.
		/// </summary>
		public InitializeEntityCreditCardData(OBVATO.Core.DataObjects.GLAccount account)
		{
			this.AccountNumber = account.Number;
			this.InstitutionName = account.Name.Value;
			if (account.SubCategoryMetaData is CreditCardAccountInfo meta)
			{
				this.CardNumber = meta.CreditCardNumber;
				this.OwnerName = meta.Entitled;
			}
		}

		/// <summary>
		/// Like the bank version, this sets the same InstitutionName for "fr" and "en", does not
		/// touch the account number, and updates card fields only when the metadata is a
		/// CreditCardAccountInfo.
		/// </summary>
		public void UpdateAccount(OBVATO.Core.DataObjects.GLAccount account)
		{
			account.Name.SetValuesFrom(new Dictionary<string, string>() { { "fr", InstitutionName }, { "en", InstitutionName } });
			if (account.SubCategoryMetaData is CreditCardAccountInfo meta)
			{
				meta.CreditCardNumber = CardNumber;
				meta.Entitled = this.OwnerName;
			}
		}

		public string OwnerName { get; set; }
		public string InstitutionName { get; set; }
		public string AccountNumber { get; set; }
		public string CardNumber { get; set; }
	}

	/// <summary>
	/// One fee line for an employee, a code paired with a decimal amount. Nothing here enforces
	/// unique codes or a sign on Amount.
	/// </summary>
	public class InitializeEntityEmployeeFeeData
	{
		public string Code { get; set; }
		public decimal Amount { get; set; }
	}

	/// <summary>
	/// Employee entry carried in InitializeEntityData.Employees. UpdateFrom replaces that list as a
	/// whole rather than matching employees one by one.
	/// </summary>
	public class InitializeEntityEmployeeData
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public int Title { get; set; }
		public string Email { get; set; }
		public int Function { get; set; }

		/// <summary>
		/// Profile ids are kept as plain integers and may be null, since no initializer is given.
		/// </summary>
		public List<int> ProfileIds { get; set; }
		
		/// <summary>
		/// May be null, like ProfileIds, because neither list is created when the object is
		/// constructed.
		/// </summary>
		public List<InitializeEntityEmployeeFeeData> Fees { get; set; }
	}
}
