using OBVATO.Business.Model;

namespace OBVATO.Reporting
{
    /// <summary>
    /// The printing options of an invoice report, taken from the options chosen when the
    /// invoice is made; kept with the invoice in its report data (JSON), so the invoice prints
    /// again as it was made. The defaults print nothing optional.
    /// </summary>
    public class RpInvoiceOptions
    {
        public RpInvoiceOptions()
        {
        }

        public RpInvoiceOptions(RpInvoiceExtra extra)
        {
            if (extra == null)
                return;

            PrintFeeAmount = extra.PrintFeeAmount;
            PrintZero = extra.PrintZero;
            PrintEmployeeInitial = extra.PrintEmployeeInitial;
            PrintActivityTime = extra.PrintActivityTime;
            PrintTotalTime = extra.PrintTotalTime;
            PrintPreviousBalance = extra.PrintPreviousBalance;
            PrintFeeDate = extra.PrintFeeDate;
            PrintOutlayDate = extra.PrintOutlayDate;
            PrintVentilation = extra.PrintVentilation;
            PrintCumulative = extra.PrintCumulative;
            PrintAdvance = extra.PrintAdvance;
            ChargeFeePercentage = extra.ChargeFeePercentage;
            FeeMajorationPercentage = extra.FeeMajorationPercentage;
            IsSolidarityPayers = extra.IsSolidarityPayers;
            GroupAllFee = extra.GroupAllFee;
            GroupAllOutlay = extra.GroupAllOutlay;
        }

        public bool PrintFeeAmount { get; set; }
        public bool PrintZero { get; set; }
        public bool PrintEmployeeInitial { get; set; }
        public bool PrintActivityTime { get; set; }
        public bool PrintTotalTime { get; set; }
        public bool PrintPreviousBalance { get; set; }
        public bool PrintFeeDate { get; set; }
        public bool PrintOutlayDate { get; set; }
        public bool PrintVentilation { get; set; }
        public bool PrintCumulative { get; set; }
        public bool PrintAdvance { get; set; }

        /// <summary>
        /// The percentage of the fees charged as administration fees.
        /// </summary>
        public decimal ChargeFeePercentage { get; set; }

        /// <summary>
        /// The percentage the fees are increased by.
        /// </summary>
        public decimal FeeMajorationPercentage { get; set; }

        /// <summary>
        /// Whether the payers owe the invoice jointly (nothing left undispatched goes to the client).
        /// </summary>
        public bool IsSolidarityPayers { get; set; }

        public bool GroupAllFee { get; set; }
        public bool GroupAllOutlay { get; set; }
    }
}
