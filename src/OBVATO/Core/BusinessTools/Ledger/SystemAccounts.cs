namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// The system ids of the roles of the chart of accounts that the ledger books to (the entries
    /// of the accounting integration list; SystemAccount maps each to an account, for all offices
    /// or one). The hundreds give the category, as BTInfoBureau.GetGLAccountCategoryFromClassId
    /// reads them: 1xx asset, 2xx liability, 3xx equity, 4xx revenue, 5xx expense.
    /// </summary>
    public static class SystemAccounts
    {
        /// <summary>Banque par défaut pour le bordereau de dépôt</summary>
        public const int DepositBank = 100;
        /// <summary>Banque par défaut pour les chèques émis (compte d'opération)</summary>
        public const int Operating = 101;
        /// <summary>Fonds non déposés (encaisse)</summary>
        public const int Cash = 102;
        /// <summary>Comptes clients</summary>
        public const int Ar = 103;
        /// <summary>Provision pour mauvaises créances</summary>
        public const int Provision = 104;
        /// <summary>Virement du fidéicommis</summary>
        public const int Client_TrustAccount = 105;
        public const int PaymentGateWayTransfer = 105;
        public const int PaymentGateWayDebitCard = 106;
        public const int PaymentGateWayMsterCard = 107;
        public const int PaymentGateWayVisaCard = 108;
        public const int PaymentGateWayCreditOtherCard = 109;
        /// <summary>Comptes fournisseurs</summary>
        public const int Ap = 200;
        /// <summary>Comptes de dépenses à payer</summary>
        public const int ExpenseAccountPayable = 201;
        /// <summary>Taxes perçues sur les factures</summary>
        public const int InvoiceTax = 210;
        /// <summary>Bénéfices non répartis</summary>
        public const int RetainedEarnings = 300;
        /// <summary>Honoraires judiciaires</summary>
        public const int LegalFees = 401;
        /// <summary>Honoraires</summary>
        public const int InvoiceFee = 402;
        /// <summary>Débours judiciaires</summary>
        public const int LegalDisbursement = 404;
        /// <summary>Débours</summary>
        public const int Disbursement = 405;
        /// <summary>Intérêts facturés aux clients</summary>
        public const int InvoiceInterests = 407;
        /// <summary>Revenus d'intérêts</summary>
        public const int InterestIncome = 407;
        /// <summary>Honoraires crédités (notes de crédit)</summary>
        public const int FeesCredit = 403;
        /// <summary>Débours crédités (notes de crédit)</summary>
        public const int DisbursementCredit = 406;
        /// <summary>Frais bancaires</summary>
        public const int BankCharges = 502;
        /// <summary>Mauvaises créances radiées</summary>
        public const int ExpenseLossRadiate = 500;
        /// <summary>Dépense de provision pour mauvaises créances</summary>
        public const int ExpenseProvision = 504;
        /// <summary>Intérêts dus sur les dossiers clients</summary>
        public const int Expenses_InterestDue_ClientMatters = 505;

        /// <summary>The client's account: accounts receivable.</summary>
        public const int Customer = Ar;
        public const int Client_Trust = Ar;
        /// <summary>The supplier's account: accounts payable.</summary>
        public const int Supplier = Ap;
        /// <summary>The bank the cheques are drawn on.</summary>
        public const int Client_ChequeScaccount = Operating;
        /// <summary>The accounts of the payment modes.</summary>
        public const int ClientInteractAccount = PaymentGateWayDebitCard;
        public const int ClientMasterCardAccount = PaymentGateWayMsterCard;
        public const int ClientVisaAccount = PaymentGateWayVisaCard;
        public const int ClientOthercCreditCardAccount = PaymentGateWayCreditOtherCard;
        /// <summary>Intérêts facturés: the revenue of the interest charged on client matters.</summary>
        public const int Income_InterestReceivables_ClientMatters = InvoiceInterests;
    }
}
