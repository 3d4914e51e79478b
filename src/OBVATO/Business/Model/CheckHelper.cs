/*
 * Computes check numbers as strings: the number after a bank account's last check, and the number
 * before a given next check. Both keep the input's width with leading zeros, and fall back to
 * fixed defaults when the input is missing or not an integer.
 */
using System;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
    public static class CheckHelper
    {
        public static string GetNextCheckNumber(BankAccountInfo bankInfo)
        {
            string nextCheckNumber = "101";
            if (bankInfo != null)
            {
                string checkNumber = bankInfo.LastCheckNumber;
                if (int.TryParse(checkNumber, out int lastCheckNumber))
                {
                    lastCheckNumber = lastCheckNumber + 1;
                    // Padding to the source length keeps leading zeros, so "0099" becomes "0100";
                    // a result longer than the source, such as "999" to "1000", simply grows.
                    nextCheckNumber = lastCheckNumber.ToString().PadLeft(checkNumber.Length, '0');
                }
            }

            return nextCheckNumber;
        }
        public static string GetLastCheckNumber(string nextCheckNumber)
        {
            string lastCheckNumber = "100";

            if (!String.IsNullOrEmpty(nextCheckNumber))
            {
                string checkNumber = nextCheckNumber;
                if (int.TryParse(checkNumber, out int nextIntCheckNumber))
                {
                    nextIntCheckNumber = nextIntCheckNumber - 1;
                    lastCheckNumber = nextIntCheckNumber.ToString().PadLeft(checkNumber.Length, '0');
                }
            }

            return lastCheckNumber;
        }
    }
}
