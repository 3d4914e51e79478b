/*
 * Holds one general-ledger account's debit and credit amounts for 36 months, laid out as three
 * rows of twelve month columns, and exposes each cell as a fixed named property. The constructor
 * wraps the account in an RpGLAccount and allocates both grids with every cell at zero. Code in
 * the same assembly then fills DebitValue and CreditValue through their internal setters and sets
 * Office. Account fields are read through the wrapped account, and IsActiveOrValue decides from
 * the account flag and the amounts whether the row is kept.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    public class RPGLMonthlyVarValue
    {
        /// <summary>
        /// Both grids start with every cell at zero, so a month nobody fills reads back as zero
        /// rather than failing.
        /// </summary>
        public RPGLMonthlyVarValue(GLAccount account)
        {
            Account = new RpGLAccount(account, decimal.Zero);
            DebitValue = new decimal[3, 12];
            CreditValue = new decimal[3, 12];
        }
        /// <summary>
        /// Private wrapper: the Account* properties below only read through it, and IsActiveOrValue
        /// reads its IsInactive flag.
        /// </summary>
        private RpGLAccount Account { get; set; }
        public int AccountId { get { return Account.Id; } }
        public string AccountNumber { get { return Account.Number; } }
        public string AccountName { get { return Account.Name; } }
        public string AccountCategory { get { return Account.Category; } }
        public string AccountGroupFlat { get { return Account.GroupFlat; } }
        public bool AccountNormalBalanceIsDebit { get { return Account.NormalBalanceIsDebit; } }
        
        /// <summary>
        /// Plain settable text, not taken from the account; it stays null until a caller assigns
        /// it.
        /// </summary>
        public string Office { get; set; }
        /// <summary>
        /// Indexed [row, month minus one]; rows 0, 1 and 2 back the D_YC, D_YP1 and D_YP2
        /// properties. The getters assume at least 3 by 12, so assigning a smaller array makes them
        /// throw IndexOutOfRangeException.
        /// </summary>
        internal decimal[,] DebitValue { get; set; }
        internal decimal[,] CreditValue { get; set; }

        /// <summary>
        /// Each getter reads one fixed cell, and the month suffix is one above the column index:
        /// D_YCM01 is [0, 0] and D_YCM12 is [0, 11].
        /// </summary>
        public decimal D_YCM01 { get { return DebitValue[0, 0]; } }
        public decimal D_YCM02 { get { return DebitValue[0, 1]; } }
        public decimal D_YCM03 { get { return DebitValue[0, 2]; } }
        public decimal D_YCM04 { get { return DebitValue[0, 3]; } }
        public decimal D_YCM05 { get { return DebitValue[0, 4]; } }
        public decimal D_YCM06 { get { return DebitValue[0, 5]; } }
        public decimal D_YCM07 { get { return DebitValue[0, 6]; } }
        public decimal D_YCM08 { get { return DebitValue[0, 7]; } }
        public decimal D_YCM09 { get { return DebitValue[0, 8]; } }
        public decimal D_YCM10 { get { return DebitValue[0, 9]; } }
        public decimal D_YCM11 { get { return DebitValue[0, 10]; } }
        public decimal D_YCM12 { get { return DebitValue[0, 11]; } }

        /// <summary>
        /// Row 1 of the debit grid; for example D_YP1M03 reads DebitValue[1, 2].
        /// </summary>
        public decimal D_YP1M01 { get { return DebitValue[1, 0]; } }
        public decimal D_YP1M02 { get { return DebitValue[1, 1]; } }
        public decimal D_YP1M03 { get { return DebitValue[1, 2]; } }
        public decimal D_YP1M04 { get { return DebitValue[1, 3]; } }
        public decimal D_YP1M05 { get { return DebitValue[1, 4]; } }
        public decimal D_YP1M06 { get { return DebitValue[1, 5]; } }
        public decimal D_YP1M07 { get { return DebitValue[1, 6]; } }
        public decimal D_YP1M08 { get { return DebitValue[1, 7]; } }
        public decimal D_YP1M09 { get { return DebitValue[1, 8]; } }
        public decimal D_YP1M10 { get { return DebitValue[1, 9]; } }
        public decimal D_YP1M11 { get { return DebitValue[1, 10]; } }
        public decimal D_YP1M12 { get { return DebitValue[1, 11]; } }

        /// <summary>
        /// Row 2 of the debit grid; D_YP2M12 reads the last cell, DebitValue[2, 11].
        /// </summary>
        public decimal D_YP2M01 { get { return DebitValue[2, 0]; } }
        public decimal D_YP2M02 { get { return DebitValue[2, 1]; } }
        public decimal D_YP2M03 { get { return DebitValue[2, 2]; } }
        public decimal D_YP2M04 { get { return DebitValue[2, 3]; } }
        public decimal D_YP2M05 { get { return DebitValue[2, 4]; } }
        public decimal D_YP2M06 { get { return DebitValue[2, 5]; } }
        public decimal D_YP2M07 { get { return DebitValue[2, 6]; } }
        public decimal D_YP2M08 { get { return DebitValue[2, 7]; } }
        public decimal D_YP2M09 { get { return DebitValue[2, 8]; } }
        public decimal D_YP2M10 { get { return DebitValue[2, 9]; } }
        public decimal D_YP2M11 { get { return DebitValue[2, 10]; } }
        public decimal D_YP2M12 { get { return DebitValue[2, 11]; } }


        /// <summary>
        /// Same layout over the credit grid, so C_YCM05 and D_YCM05 are the credit and debit sides
        /// of the same cell [0, 4].
        /// </summary>
        public decimal C_YCM01 { get { return CreditValue[0, 0]; } }
        public decimal C_YCM02 { get { return CreditValue[0, 1]; } }
        public decimal C_YCM03 { get { return CreditValue[0, 2]; } }
        public decimal C_YCM04 { get { return CreditValue[0, 3]; } }
        public decimal C_YCM05 { get { return CreditValue[0, 4]; } }
        public decimal C_YCM06 { get { return CreditValue[0, 5]; } }
        public decimal C_YCM07 { get { return CreditValue[0, 6]; } }
        public decimal C_YCM08 { get { return CreditValue[0, 7]; } }
        public decimal C_YCM09 { get { return CreditValue[0, 8]; } }
        public decimal C_YCM10 { get { return CreditValue[0, 9]; } }
        public decimal C_YCM11 { get { return CreditValue[0, 10]; } }
        public decimal C_YCM12 { get { return CreditValue[0, 11]; } }

        public decimal C_YP1M01 { get { return CreditValue[1, 0]; } }
        public decimal C_YP1M02 { get { return CreditValue[1, 1]; } }
        public decimal C_YP1M03 { get { return CreditValue[1, 2]; } }
        public decimal C_YP1M04 { get { return CreditValue[1, 3]; } }
        public decimal C_YP1M05 { get { return CreditValue[1, 4]; } }
        public decimal C_YP1M06 { get { return CreditValue[1, 5]; } }
        public decimal C_YP1M07 { get { return CreditValue[1, 6]; } }
        public decimal C_YP1M08 { get { return CreditValue[1, 7]; } }
        public decimal C_YP1M09 { get { return CreditValue[1, 8]; } }
        public decimal C_YP1M10 { get { return CreditValue[1, 9]; } }
        public decimal C_YP1M11 { get { return CreditValue[1, 10]; } }
        public decimal C_YP1M12 { get { return CreditValue[1, 11]; } }

        public decimal C_YP2M01 { get { return CreditValue[2, 0]; } }
        public decimal C_YP2M02 { get { return CreditValue[2, 1]; } }
        public decimal C_YP2M03 { get { return CreditValue[2, 2]; } }
        public decimal C_YP2M04 { get { return CreditValue[2, 3]; } }
        public decimal C_YP2M05 { get { return CreditValue[2, 4]; } }
        public decimal C_YP2M06 { get { return CreditValue[2, 5]; } }
        public decimal C_YP2M07 { get { return CreditValue[2, 6]; } }
        public decimal C_YP2M08 { get { return CreditValue[2, 7]; } }
        public decimal C_YP2M09 { get { return CreditValue[2, 8]; } }
        public decimal C_YP2M10 { get { return CreditValue[2, 9]; } }
        public decimal C_YP2M11 { get { return CreditValue[2, 10]; } }
        public decimal C_YP2M12 { get { return CreditValue[2, 11]; } }


        /// <summary>
        /// An active account returns true at once, without looking at amounts. An inactive one
        /// returns true only if some debit or credit cell in any of the 36 months passes
        /// AmountIsNotZero, and false when every cell fails it. Example: for an inactive account
        /// whose only entry is in C_YP2M12, the scan runs until Y = 2, M = 11 and returns true
        /// there.
        /// </summary>
        public bool IsActiveOrValue()
        {
            if (Account.IsInactive)
            {
                for (int Y = 0; Y < 3; Y++)
                {
                    for (int M = 0; M < 12; M++)
                    {
                        // Debit is tested before credit for each cell, and the first hit ends the
                        // scan, so later cells are not visited.
                        if (DebitValue[Y, M].AmountIsNotZero())  return true;
                        if (CreditValue[Y, M].AmountIsNotZero())  return true;
                    }
                }
                return false;
            }
            else return true;
        }

    }

}
