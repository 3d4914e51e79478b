/*
 * Holds fixed ledger account identifiers whose hundreds digit groups them by name: 100s are bank,
 * cash and receivables, 200s payables, 300s earnings and withdrawal, 400s fees, outlays, interest
 * and discount, and 500s bad debt and charges.
 */
namespace OBVATO.Classes {
    public static class LedgerSystemAccountIds {
        public const int Bank = 100;

        public const int Chequing = 101;

        public const int Cash = 102;

        public const int ClientReceivable = 103;

        public const int BadDeptProvision = 104;

        public const int ARTransfert = 105;

        public const int ARInteract = 106;

        public const int ARMasterCard = 107;

        public const int ARVisa = 108;

        public const int ARCardOther = 109;

        public const int SupplierPayable = 200;

        public const int PayableExpense = 201;

        public const int UndistributedEarnings = 300;

        public const int NetEarnings = 301;

        public const int PersonalWithdrawal = 302;

        /// <summary>
        /// The 400s begin at 401; no constant here has the value 400, unlike the 100, 200, 300 and
        /// 500 groups.
        /// </summary>
        public const int JudicialFees = 401;

        public const int Fees = 402;

        public const int CreditFees = 403;

        public const int JudicialOutlay = 404;

        public const int Outlay = 405;

        public const int CreditDisbursments = 406;

        public const int ClientInterest = 407;

        public const int Discount = 408;

        public const int BadDept = 500;

        public const int BadDeptDisbursements = 501;

        public const int BankCharges = 502;

        public const int ExpenseAccount = 503;
    }
}
