using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Writes an invoice in the LEDES 1998B layout: the "LEDES1998B[]" line, the line of field
    /// names, then one pipe-delimited line per invoice entry, each ending in "[]". The invoice
    /// fields repeat on every line, and the invoice total is the sum of the line totals.
    /// </summary>
    public class LEDES1998BFileCreator : ILedesFileCreator
    {
        private Logger m_logger;

        protected const string c_EndOfLine = "[]";
        protected const string c_Separator = "|";

        public LEDES1998BFileCreator()
        {
            UnitCostFormat = "0.####";
        }

        public LEDESParamsMetaData MatterTracker { get; set; }

        public LEDESBureauMetaData OfficeTracker { get; set; }

        public ActivityCodeMapping Mapping { get; set; }

        /// <summary>
        /// When set, the invoice's provincial taxes (all but GST/HST) are written as one expense
        /// line with this expense code and PSTExpenseDesc.
        /// </summary>
        public string PSTExpenseCode { get; set; }
        public string PSTExpenseDesc { get; set; }

        /// <summary>
        /// When set, the invoice's GST/HST is written as one expense line with this expense code
        /// and GSTExpenseDesc.
        /// </summary>
        public string GSTExpenseCode { get; set; }
        public string GSTExpenseDesc { get; set; }

        /// <summary>
        /// The number format of LINE_ITEM_UNIT_COST.
        /// </summary>
        public string UnitCostFormat { get; set; }

        public virtual string GetFileExtension()
        {
            return BTLEDES.c_LEDES98BFileExtension;
        }

        /// <summary>
        /// Writes the file into the stream and returns it rewound to position 0; returns null when
        /// the file can't be built or written (the error is logged).
        /// </summary>
        public virtual Stream ExportInvoice(Stream stream, ClientTransaction invoice)
        {
            try
            {
                var lines = new List<List<string>>();
                lines.Add(GetFirstRow());
                lines.Add(GetHeaderRow());
                lines.AddRange(CreateRows(invoice).Select(x => GetRowValues(x)));

                var encoding = BTLEDES.GetLEDES1998EncodingType(MatterTracker != null ? MatterTracker.Tracker : null);
                var text = new StringBuilder();
                foreach (var line in lines)
                {
                    text.Append(string.Join(c_Separator, line));
                    text.Append(c_EndOfLine);
                    text.Append("\r\n");
                }

                var preamble = encoding.GetPreamble();
                var bytes = encoding.GetBytes(text.ToString());
                stream.Write(preamble, 0, preamble.Length);
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
                return null;
            }

            stream.Position = 0;
            return stream;
        }

        protected virtual List<string> GetFirstRow()
        {
            return new List<string>() { "LEDES1998B" };
        }

        protected virtual List<string> GetHeaderRow()
        {
            return new List<string>()
            {
                "INVOICE_DATE", "INVOICE_NUMBER", "CLIENT_ID", "LAW_FIRM_MATTER_ID", "INVOICE_TOTAL",
                "BILLING_START_DATE", "BILLING_END_DATE", "INVOICE_DESCRIPTION", "LINE_ITEM_NUMBER",
                "EXP/FEE/INV_ADJ_TYPE", "LINE_ITEM_NUMBER_OF_UNITS", "LINE_ITEM_ADJUSTMENT_AMOUNT",
                "LINE_ITEM_TOTAL", "LINE_ITEM_DATE", "LINE_ITEM_TASK_CODE", "LINE_ITEM_EXPENSE_CODE",
                "LINE_ITEM_ACTIVITY_CODE", "TIMEKEEPER_ID", "LINE_ITEM_DESCRIPTION", "LAW_FIRM_ID",
                "LINE_ITEM_UNIT_COST", "TIMEKEEPER_NAME", "TIMEKEEPER_CLASSIFICATION", "CLIENT_MATTER_ID"
            };
        }

        internal virtual List<string> GetRowValues(LEDES1998BRow row)
        {
            return new List<string>()
            {
                FormatDate(row.InvoiceDate), Clean(row.InvoiceNumber), Clean(row.ClientId), Clean(row.LawFirmMatterId), FormatAmount(row.InvoiceTotal),
                FormatDate(row.BillingStartDate), FormatDate(row.BillingEndDate), Clean(row.InvoiceDescription), row.LineItemNumber.ToString(CultureInfo.InvariantCulture),
                row.LI_Type, FormatUnits(row.LI_NumberOfUnits), FormatAmount(row.LI_AdjustmentAmount),
                FormatAmount(row.LI_Total), FormatDate(row.LI_Date), Clean(row.LI_TaskCode), Clean(row.LI_ExpenseCode),
                Clean(row.LI_ActivityCode), Clean(row.TimeKeeperId), Clean(row.LI_Description), Clean(row.LawFirmId),
                row.LI_UnitCost.ToString(UnitCostFormat, CultureInfo.InvariantCulture), Clean(row.TimeKeeperName), Clean(row.TimeKeeperClassification), Clean(row.ClientMatterId)
            };
        }

        internal virtual LEDES1998BRow CreateRow()
        {
            return new LEDES1998BRow();
        }

        /// <summary>
        /// One row per invoiced activity, in date order, then the tax lines; the line numbers,
        /// billing period and invoice total are set once every row is filled.
        /// </summary>
        internal List<LEDES1998BRow> CreateRows(ClientTransaction invoice)
        {
            var rows = new List<LEDES1998BRow>();

            foreach (var activity in GetEntries(invoice))
            {
                var row = CreateRow();
                FillInvoiceData(row, invoice);
                FillActivityData(row, activity, invoice);
                rows.Add(row);
            }

            // The billing period runs over the entries only, not over the tax lines.
            var dates = rows.Where(x => x.LI_Date.HasValue).Select(x => x.LI_Date.Value).ToList();

            if (WriteTaxLines)
            {
                AddTaxRow(rows, invoice, GSTExpenseCode, GSTExpenseDesc, invoice.GetComputedTPSTVH());
                AddTaxRow(rows, invoice, PSTExpenseCode, PSTExpenseDesc, invoice.GetComputedTVQTVP());
            }

            var total = rows.Sum(x => x.LI_Total);
            var number = 1;
            foreach (var row in rows)
            {
                row.LineItemNumber = number++;
                row.InvoiceTotal = total;
                if (dates.Any())
                {
                    row.BillingStartDate = dates.Min();
                    row.BillingEndDate = dates.Max();
                }
            }

            return rows;
        }

        /// <summary>
        /// Taxes go on lines of their own in this layout.
        /// </summary>
        protected virtual bool WriteTaxLines
        {
            get { return true; }
        }

        private void AddTaxRow(List<LEDES1998BRow> rows, ClientTransaction invoice, string expenseCode, string description, decimal amount)
        {
            if (string.IsNullOrEmpty(expenseCode) || amount == decimal.Zero)
            {
                return;
            }

            var row = CreateRow();
            FillInvoiceData(row, invoice);
            row.LI_Type = "E";
            row.LI_NumberOfUnits = 1;
            row.LI_UnitCost = amount;
            row.LI_Total = amount;
            row.LI_Date = invoice.TransDate;
            row.LI_ExpenseCode = expenseCode;
            row.LI_Description = description;
            rows.Add(row);
        }

        internal virtual void FillInvoiceData(LEDES1998BRow data, ClientTransaction invoice)
        {
            var matter = invoice.MatterRef;

            data.InvoiceDate = invoice.TransDate.GetValueOrDefault();
            data.InvoiceNumber = invoice.Number;
            data.InvoiceDescription = invoice.Description;
            data.LawFirmMatterId = matter != null ? matter.Number : string.Empty;
            data.ClientId = MatterTracker != null ? MatterTracker.TrackedClientID : string.Empty;
            data.ClientMatterId = MatterTracker != null ? MatterTracker.TrackedID : string.Empty;
            data.LawFirmId = GetLawFirmId(MatterTracker, OfficeTracker);
        }

        internal virtual void FillActivityData(LEDES1998BRow data, Activity activity, ClientTransaction invoice)
        {
            var code = GetMappedCode(Mapping, activity);

            data.LI_Date = activity.StartTime;
            data.LI_Description = activity.Description;
            data.LI_Total = activity.InvoicableAmount;
            data.LI_NumberOfUnits = GetUnits(activity);
            data.LI_UnitCost = GetUnitCost(activity);
            data.LI_AdjustmentAmount = data.LI_Total - Math.Round(data.LI_NumberOfUnits * data.LI_UnitCost, 2);

            if (IsOutlay(activity))
            {
                data.LI_Type = "E";
                data.LI_ExpenseCode = code;
            }
            else
            {
                data.LI_Type = "F";
                // UTBMS activity codes begin with A; every other code is a task code.
                if (code != null && code.StartsWith("A", StringComparison.OrdinalIgnoreCase))
                {
                    data.LI_ActivityCode = code;
                }
                else
                {
                    data.LI_TaskCode = code;
                }
            }

            var timeKeeper = GetTimeKeeper(activity);
            if (timeKeeper != null)
            {
                data.TimeKeeperId = GetTimeKeeperId(timeKeeper);
                var physical = timeKeeper as PhysicalActor;
                data.TimeKeeperName = physical != null ? physical.LastName + ", " + physical.FirstName : timeKeeper.DisplayName;
                data.TimeKeeperClassification = GetTimeKeeperClassification(timeKeeper);
            }
        }

        #region Helpers shared by the LEDES writers

        /// <summary>
        /// The activities the invoice bills, in date order.
        /// </summary>
        internal static List<Activity> GetEntries(ClientTransaction invoice)
        {
            return invoice.InvoicedActivities.Where(x => !x.IsDeleted).OrderBy(x => x.StartTime).ThenBy(x => x.Id).ToList();
        }

        internal static bool IsOutlay(Activity activity)
        {
            return activity.Definition != null && activity.Definition.IsOutlay;
        }

        /// <summary>
        /// The code of the other system that the mapping gives the activity's kind, or null.
        /// </summary>
        internal static string GetMappedCode(ActivityCodeMapping mapping, Activity activity)
        {
            if (mapping == null)
            {
                return null;
            }

            var item = mapping.Items.FirstOrDefault(x => x.ActivityDefinitionId == activity.DefinitionId && x.TargetCode != null);
            return item != null ? item.TargetCode.Code : null;
        }

        /// <summary>
        /// Hours of the time entries for a fee, the quantity for an outlay; 1 when the activity
        /// has neither (a fixed fee).
        /// </summary>
        internal static decimal GetUnits(Activity activity)
        {
            decimal units;
            if (IsOutlay(activity))
            {
                units = activity.Quantity.GetValueOrDefault();
            }
            else
            {
                units = activity.TimeEntries.Where(x => !x.IsDeleted).Sum(x => x.ElapsedTime);
            }
            return units == decimal.Zero ? 1 : units;
        }

        /// <summary>
        /// The rate of the first time entry for a fee, the unit price for an outlay; the billed
        /// amount when the activity has neither.
        /// </summary>
        internal static decimal GetUnitCost(Activity activity)
        {
            if (IsOutlay(activity))
            {
                if (activity.Quantity.GetValueOrDefault() != decimal.Zero && activity.UnitPrice.HasValue)
                {
                    return activity.UnitPrice.Value;
                }
            }
            else
            {
                var entry = activity.TimeEntries.FirstOrDefault(x => !x.IsDeleted && x.ElapsedTime != decimal.Zero);
                if (entry != null)
                {
                    return entry.FeeRate;
                }
            }
            return activity.InvoicableAmount;
        }

        /// <summary>
        /// The actor of the activity's first time entry.
        /// </summary>
        internal static Actor GetTimeKeeper(Activity activity)
        {
            var entry = activity.TimeEntries.FirstOrDefault(x => !x.IsDeleted);
            return entry != null ? entry.Actor : null;
        }

        internal static string GetTimeKeeperId(Actor timeKeeper)
        {
            var physical = timeKeeper as PhysicalActor;
            if (physical != null && !string.IsNullOrEmpty(physical.Initials))
            {
                return physical.Initials;
            }
            return timeKeeper.Id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The position of the timekeeper's employee file, empty when none.
        /// </summary>
        internal static string GetTimeKeeperClassification(Actor timeKeeper)
        {
            var employee = BTEmployee.GetEmployee(timeKeeper, timeKeeper.Context, false);
            if (employee != null && employee.Position != null)
            {
                return employee.Position.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// The firm's id in the client's system: the one of the client's parameters, else the
        /// office number of the office parameters.
        /// </summary>
        internal static string GetLawFirmId(LEDESParamsMetaData matterTracker, LEDESBureauMetaData officeTracker)
        {
            var id = matterTracker != null ? matterTracker.TrackedOfficeID : null;
            if (string.IsNullOrEmpty(id) && officeTracker != null)
            {
                id = officeTracker.OfficeNumber;
            }
            return id ?? string.Empty;
        }

        /// <summary>
        /// The office of the invoice's matter, else the master office.
        /// </summary>
        internal static InfoBureau GetOffice(ClientTransaction invoice)
        {
            var matter = invoice.MatterRef;
            InfoBureau office = matter != null && matter.InfoBureauId != 0 ? matter.InfoBureauRef : null;
            return office ?? BTInfoBureau.GetMasterInfoBureau(invoice.Context);
        }

        internal static Intervenor GetClient(ClientTransaction invoice)
        {
            return invoice.MatterRef != null ? BTIntervenor.GetClient(invoice.MatterRef) : null;
        }

        internal static string GetCurrency(ClientTransaction invoice)
        {
            var office = GetOffice(invoice);
            if (office != null && office.CurrencyRef != null && !string.IsNullOrEmpty(office.CurrencyRef.IsoCode))
            {
                return office.CurrencyRef.IsoCode;
            }
            return "CAD";
        }

        #endregion

        #region Formatting

        protected static string FormatDate(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : string.Empty;
        }

        protected static string FormatAmount(decimal amount)
        {
            return Math.Round(amount, 2).ToString("0.00", CultureInfo.InvariantCulture);
        }

        protected static string FormatUnits(decimal units)
        {
            return units.ToString("0.####", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A field holds neither the separator, the end of line mark nor a line break.
        /// </summary>
        protected static string Clean(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.RemoveNewLine().Replace(c_Separator, " ").Replace(c_EndOfLine, " ").Trim();
        }

        #endregion

        private Logger Log
        {
            get
            {
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.BusinessTools.LEDES1998BFileCreator"));
            }
        }
    }
}
