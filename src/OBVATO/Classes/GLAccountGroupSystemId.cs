/*
 * Holds 21 general-ledger account group identifiers, numbered 1 to 21 with no gaps. They start at
 * 1, so zero, the default value of an int, matches no group.
 */
namespace OBVATO.Classes {
    public static class GLAccountGroupSystemId {
        public const int CurrentAssets = 1;

        public const int Receivable = 2;

        public const int LongTermAssets = 3;

        public const int Equity = 4;

        public const int Expenses = 5;

        public const int Depreciation = 6;

        public const int LegalDisbursment = 7;

        public const int Salaries = 8;

        public const int FixedAssets = 9;

        public const int OfficeEquipment = 10;

        public const int ComputerEquipment = 11;

        public const int RollingEquipment = 12;

        public const int CurrentLiabilities = 13;

        /// <summary>
        /// DAS, GST and PST take 14 to 16, in the declaration order between current and long-term
        /// liabilities.
        /// </summary>
        public const int DAS = 14;

        public const int GST = 15;

        public const int PST = 16;

        public const int LongTermLiabilities = 17;

        public const int Investments = 18;

        public const int Revenues = 19;

        public const int Disbursements = 20;

        public const int Fees = 21;
    }
}
