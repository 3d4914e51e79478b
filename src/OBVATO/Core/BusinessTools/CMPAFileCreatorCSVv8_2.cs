using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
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
    /// Writes an invoice of a medical (CMPA) file as comma-separated values: a line of column
    /// names, then one line per invoiced activity with the invoice, the file's medical parameters
    /// (reference, MLC number, physician, patient, officer, province, mandate, stage) and the
    /// activity's values and taxes.
    /// </summary>
    public class CMPAFileCreatorCSVv8_2 : ILedesFileCreator
    {
        private Logger m_logger;

        public LEDESParamsMetaData MatterTracker { get; set; }

        public LEDESBureauMetaData OfficeTracker { get; set; }

        public ActivityCodeMapping Mapping { get; set; }

        public string GetFileExtension()
        {
            return BTLEDES.c_CMPAFileExtension;
        }

        /// <summary>
        /// Returns null when the file can't be built or written (the error is logged); on success
        /// the stream comes back rewound to position 0.
        /// </summary>
        public Stream ExportInvoice(Stream stream, ClientTransaction invoice)
        {
            try
            {
                var text = new StringBuilder();
                AppendLine(text, new[]
                {
                    "LAW_FIRM_ID", "INVOICE_NUMBER", "INVOICE_DATE", "CMPA_REFERENCE", "MLC_NUMBER", "PHYSICIAN", "PATIENT",
                    "MEDICAL_OFFICER", "PROVINCE", "MANDATE_TYPE", "STAGE", "LINE_ITEM_NUMBER", "LINE_ITEM_DATE",
                    "TIMEKEEPER_ID", "TIMEKEEPER_NAME", "ACTIVITY_CODE", "DESCRIPTION", "TYPE", "UNITS", "RATE",
                    "AMOUNT", "GST_HST", "PST"
                });

                var tracker = MatterTracker ?? new LEDESParamsMetaData();
                var lawFirmId = LEDES1998BFileCreator.GetLawFirmId(MatterTracker, OfficeTracker);
                var invoiceDate = FormatDate(invoice.TransDate);
                var number = 1;

                foreach (var activity in LEDES1998BFileCreator.GetEntries(invoice))
                {
                    var timeKeeper = LEDES1998BFileCreator.GetTimeKeeper(activity);
                    var taxes = BTSubLedgerTransaction.ComputeActivityTaxes(activity, invoice.MatterRef, invoice.TransDate.GetValueOrDefault(), true).ToList();
                    var gst = taxes.Where(x => BTTax.IsGSTOrHST(x, invoice.Context)).Sum(x => x.ComputedTax);
                    var pst = taxes.Sum(x => x.ComputedTax) - gst;

                    AppendLine(text, new[]
                    {
                        lawFirmId, invoice.Number, invoiceDate, tracker.MedicalRefNumber, tracker.MLCNumber, tracker.MedicalMedecin, tracker.MedicalPatient,
                        tracker.MedicalOfficer, tracker.MedicalProvince, tracker.MedicalTypeMandat, GetStage(tracker, activity.StartTime),
                        (number++).ToString(CultureInfo.InvariantCulture), FormatDate(activity.StartTime),
                        timeKeeper != null ? LEDES1998BFileCreator.GetTimeKeeperId(timeKeeper) : null, timeKeeper != null ? timeKeeper.DisplayName : null,
                        LEDES1998BFileCreator.GetMappedCode(Mapping, activity), activity.Description,
                        LEDES1998BFileCreator.IsOutlay(activity) ? "E" : "F",
                        FormatNumber(LEDES1998BFileCreator.GetUnits(activity)), FormatNumber(LEDES1998BFileCreator.GetUnitCost(activity)),
                        FormatAmount(activity.InvoicableAmount), FormatAmount(gst), FormatAmount(pst)
                    });
                }

                var bytes = Encoding.GetEncoding(1252).GetBytes(text.ToString());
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

        /// <summary>
        /// The stage of the file on the given date: the first stage whose end date is not past,
        /// else the stage after the last one that ended; empty when no stage end is set.
        /// </summary>
        private static string GetStage(LEDESParamsMetaData tracker, DateTime date)
        {
            var ends = new[] { tracker.EndStage1, tracker.EndStage2, tracker.EndStage3, tracker.EndStage4 };
            var last = -1;
            for (var i = 0; i < ends.Length; i++)
            {
                if (!ends[i].HasValue)
                {
                    continue;
                }
                if (date.Date <= ends[i].Value.Date)
                {
                    return (i + 1).ToString(CultureInfo.InvariantCulture);
                }
                last = i;
            }
            return last >= 0 ? (last + 2).ToString(CultureInfo.InvariantCulture) : string.Empty;
        }

        private static void AppendLine(StringBuilder text, IEnumerable<string> values)
        {
            text.Append(string.Join(",", values.Select(x => Quote(x))));
            text.Append("\r\n");
        }

        /// <summary>
        /// A value holding a comma, a quote or a line break is written between quotes, its quotes
        /// doubled.
        /// </summary>
        private static string Quote(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }

        private static string FormatDate(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
        }

        private static string FormatAmount(decimal amount)
        {
            return Math.Round(amount, 2).ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string FormatNumber(decimal value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        private Logger Log
        {
            get
            {
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.BusinessTools.CMPAFileCreatorCSVv8_2"));
            }
        }
    }
}
