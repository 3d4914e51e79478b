/*
 * Two report row shapes built on the same grid of three rows by twelve columns: RPGLPeriods holds
 * a date per cell, and RPGLMonthlyValue holds one amount per cell for a single general-ledger
 * account. Both allocate their grid in the constructor and expose every cell as a fixed named
 * property. The row picks the YC, YP1 or YP2 group, and the column is the month suffix minus one.
 * Code in the same assembly fills the grids through their internal setters. RPGLMonthlyValue also
 * reads account fields through a wrapped RpGLAccount and adds alias names, and its IsActiveOrValue
 * drops inactive accounts whose amounts are all zero.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Reporting
{
    public class RPGLPeriods
    {
        public RPGLPeriods()
        {
            // Every cell starts as DateTime.MinValue, the default for DateTime.
            EndOfMonth = new DateTime[3, 12];
        }
        /// <summary>
        /// Indexed [row, month minus one] like the amount grids; the getters need an array of at
        /// least 3 by 12.
        /// </summary>
        internal DateTime[,] EndOfMonth { get; set; }
        /// <summary>
        /// The properties are typed DateTime? but wrap a non-nullable DateTime, so they never
        /// return null; an unfilled cell comes back as DateTime.MinValue.
        /// </summary>
        public DateTime? YCM01 { get { return EndOfMonth[0, 0]; } }
        public DateTime? YCM02 { get { return EndOfMonth[0, 1]; } }
        public DateTime? YCM03 { get { return EndOfMonth[0, 2]; } }
        public DateTime? YCM04 { get { return EndOfMonth[0, 3]; } }
        public DateTime? YCM05 { get { return EndOfMonth[0, 4]; } }
        public DateTime? YCM06 { get { return EndOfMonth[0, 5]; } }
        public DateTime? YCM07 { get { return EndOfMonth[0, 6]; } }
        public DateTime? YCM08 { get { return EndOfMonth[0, 7]; } }
        public DateTime? YCM09 { get { return EndOfMonth[0, 8]; } }
        public DateTime? YCM10 { get { return EndOfMonth[0, 9]; } }
        public DateTime? YCM11 { get { return EndOfMonth[0, 10]; } }
        public DateTime? YCM12 { get { return EndOfMonth[0, 11]; } }
        /// <summary>
        /// Row 1; for example YP1M01 is EndOfMonth[1, 0].
        /// </summary>
        public DateTime? YP1M01 { get { return EndOfMonth[1, 0]; } }
        public DateTime? YP1M02 { get { return EndOfMonth[1, 1]; } }
        public DateTime? YP1M03 { get { return EndOfMonth[1, 2]; } }
        public DateTime? YP1M04 { get { return EndOfMonth[1, 3]; } }
        public DateTime? YP1M05 { get { return EndOfMonth[1, 4]; } }
        public DateTime? YP1M06 { get { return EndOfMonth[1, 5]; } }
        public DateTime? YP1M07 { get { return EndOfMonth[1, 6]; } }
        public DateTime? YP1M08 { get { return EndOfMonth[1, 7]; } }
        public DateTime? YP1M09 { get { return EndOfMonth[1, 8]; } }
        public DateTime? YP1M10 { get { return EndOfMonth[1, 9]; } }
        public DateTime? YP1M11 { get { return EndOfMonth[1, 10]; } }
        public DateTime? YP1M12 { get { return EndOfMonth[1, 11]; } }
        /// <summary>
        /// Row 2; YP2M12 is the last cell, EndOfMonth[2, 11].
        /// </summary>
        public DateTime? YP2M01 { get { return EndOfMonth[2, 0]; } }
        public DateTime? YP2M02 { get { return EndOfMonth[2, 1]; } }
        public DateTime? YP2M03 { get { return EndOfMonth[2, 2]; } }
        public DateTime? YP2M04 { get { return EndOfMonth[2, 3]; } }
        public DateTime? YP2M05 { get { return EndOfMonth[2, 4]; } }
        public DateTime? YP2M06 { get { return EndOfMonth[2, 5]; } }
        public DateTime? YP2M07 { get { return EndOfMonth[2, 6]; } }
        public DateTime? YP2M08 { get { return EndOfMonth[2, 7]; } }
        public DateTime? YP2M09 { get { return EndOfMonth[2, 8]; } }
        public DateTime? YP2M10 { get { return EndOfMonth[2, 9]; } }
        public DateTime? YP2M11 { get { return EndOfMonth[2, 10]; } }
        public DateTime? YP2M12 { get { return EndOfMonth[2, 11]; } }
    }

    public class RPGLMonthlyValue
    {
        /// <summary>
        /// Keeps one amount grid instead of separate debit and credit grids. It is zeroed at
        /// creation, so an unfilled month reads as zero.
        /// </summary>
        public RPGLMonthlyValue(GLAccount account)
        {
            Account = new RpGLAccount(account, decimal.Zero);
            MonthlyValue = new decimal[3, 12];
        }
        private RpGLAccount Account { get; set; }
        public int AccountId { get { return Account.Id; } }
        public string AccountNumber { get { return Account.Number; } }
        public string AccountName { get { return Account.Name; } }
        public string AccountCategory { get { return Account.Category; } }
        public string AccountGroupFlat { get { return Account.GroupFlat; } }        
        public bool AccountNormalBalanceIsDebit { get { return Account.NormalBalanceIsDebit; } }

        /// <summary>
        /// Plain settable text, not taken from the account; it is null until assigned, and
        /// OfficeCode returns this same value.
        /// </summary>
        public string Office { get; set; }

        /// <summary>
        /// The names of the monthly sheet: the office code, the account's name and its group.
        /// </summary>
        public string OfficeCode { get { return Office; } }
        /// <summary>
        /// These are pure aliases: each returns the value of the property it names, so a change to
        /// AccountName or AccountGroupFlat changes them too.
        /// </summary>
        public string AccountDescription { get { return AccountName; } }
        public string AccountGroup { get { return AccountGroupFlat; } }
        /// <summary>
        /// Rows 0, 1 and 2 back the YC, YP1 and YP2 properties. Replacing it with an array smaller
        /// than 3 by 12 makes those getters throw IndexOutOfRangeException.
        /// </summary>
        internal decimal[,] MonthlyValue { get; set; }        
        /// <summary>
        /// The month suffix is the column plus one: YCM01 is [0, 0] and YCM12 is [0, 11].
        /// </summary>
        public decimal YCM01 { get { return MonthlyValue[0, 0]; } }
        public decimal YCM02 { get { return MonthlyValue[0, 1]; } }
        public decimal YCM03 { get { return MonthlyValue[0, 2]; } }
        public decimal YCM04 { get { return MonthlyValue[0, 3]; } }
        public decimal YCM05 { get { return MonthlyValue[0, 4]; } }
        public decimal YCM06 { get { return MonthlyValue[0, 5]; } }
        public decimal YCM07 { get { return MonthlyValue[0, 6]; } }
        public decimal YCM08 { get { return MonthlyValue[0, 7]; } }
        public decimal YCM09 { get { return MonthlyValue[0, 8]; } }
        public decimal YCM10 { get { return MonthlyValue[0, 9]; } }
        public decimal YCM11 { get { return MonthlyValue[0, 10]; } }
        public decimal YCM12 { get { return MonthlyValue[0, 11]; } }

        /// <summary>
        /// Row 1; for example YP1M06 reads MonthlyValue[1, 5].
        /// </summary>
        public decimal YP1M01 { get { return MonthlyValue[1, 0]; } }
        public decimal YP1M02 { get { return MonthlyValue[1, 1]; } }
        public decimal YP1M03 { get { return MonthlyValue[1, 2]; } }
        public decimal YP1M04 { get { return MonthlyValue[1, 3]; } }
        public decimal YP1M05 { get { return MonthlyValue[1, 4]; } }
        public decimal YP1M06 { get { return MonthlyValue[1, 5]; } }
        public decimal YP1M07 { get { return MonthlyValue[1, 6]; } }
        public decimal YP1M08 { get { return MonthlyValue[1, 7]; } }
        public decimal YP1M09 { get { return MonthlyValue[1, 8]; } }
        public decimal YP1M10 { get { return MonthlyValue[1, 9]; } }
        public decimal YP1M11 { get { return MonthlyValue[1, 10]; } }
        public decimal YP1M12 { get { return MonthlyValue[1, 11]; } }

        /// <summary>
        /// Row 2; YP2M12 reads the last cell, MonthlyValue[2, 11].
        /// </summary>
        public decimal YP2M01 { get { return MonthlyValue[2, 0]; } }
        public decimal YP2M02 { get { return MonthlyValue[2, 1]; } }
        public decimal YP2M03 { get { return MonthlyValue[2, 2]; } }
        public decimal YP2M04 { get { return MonthlyValue[2, 3]; } }
        public decimal YP2M05 { get { return MonthlyValue[2, 4]; } }
        public decimal YP2M06 { get { return MonthlyValue[2, 5]; } }
        public decimal YP2M07 { get { return MonthlyValue[2, 6]; } }
        public decimal YP2M08 { get { return MonthlyValue[2, 7]; } }
        public decimal YP2M09 { get { return MonthlyValue[2, 8]; } }
        public decimal YP2M10 { get { return MonthlyValue[2, 9]; } }
        public decimal YP2M11 { get { return MonthlyValue[2, 10]; } }
        public decimal YP2M12 { get { return MonthlyValue[2, 11]; } }

        /// <summary>
        /// Same rule as the debit and credit variant, but over one grid. An active account returns
        /// true without scanning. An inactive one returns true at the first of its 36 cells that
        /// passes AmountIsNotZero, and false if none does. Example: for an inactive account with
        /// only YCM01 set, the scan returns true at Y = 0, M = 0 without visiting the other 35
        /// cells.
        /// </summary>
        public bool IsActiveOrValue()
        {
            if (Account.IsInactive)
            {
                for (int Y = 0; Y < 3; Y++)
                {
                        for (int M = 0; M < 12; M++)
                        {
                            if (MonthlyValue[Y, M].AmountIsNotZero())  return true;
                        }                    
                }
                return false;
            }
            else return true;
        }

    }

}
