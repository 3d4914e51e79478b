/*
 * Gathers the data for one client invoice into an RpClientInvoice, either deserialized from JSON
 * or built from a ClientTransaction together with cumulative billing and trust totals. The data
 * then feeds either a Stimulsoft report as a DataSet or a field loader as named RIN_ values. Each
 * constructor prepares something different: the preview constructor picks the language, the matter
 * ids and the report template files; the wizard constructor computes InvoicedToDate ahead of time
 * over the wizard's source matters; the JSON constructor fills m_Data directly. FetchData caches
 * what it builds in m_Data, so later FetchData calls, ApplyFieldValue and AssignReportData all
 * read that same object. Fee, outlay, ventilation and payer lists are written as tab-separated
 * rows, with hidden columns left empty.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Report builder for a single client invoice; m_Data is the one data object shared by
    /// FetchData, ApplyFieldValue and the Data property.
    /// </summary>
    public class ClientInvoiceReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Filled either by the JSON constructor or by FetchData; while it is non-null, FetchData
        /// returns it as is and ignores Invoice, Activities and RpExtra.
        /// </summary>
        protected RpClientInvoice m_Data;
        private ClientTransaction m_Invoice;
        private InvoiceDraft m_InvoiceDraft;
        /// <summary>
        /// When left null, the Activities getter falls back to the invoice's InvoicedActivities.
        /// </summary>
        private IEnumerable<OBVATO.Core.DataObjects.Activity> m_Activities;
        private RpInvoiceExtra m_RpExtra;
        /// <summary>
        /// Cumulative billing figures; once the wizard constructor or a caller has set them,
        /// FetchData skips its own computation of these totals.
        /// </summary>
        private RpInvoiceCumulative m_InvoicedToDate;

        /// <summary>
        /// Chains to the preview constructor with no invoice and no extra, so no language, matter
        /// ids or template are set, and FetchData returns an empty RpClientInvoice.
        /// </summary>
        public ClientInvoiceReport(Context context)
            : this(context, null, null) { }

        //Report set preview
        public ClientInvoiceReport(Context context, ClientTransaction invoice, RpInvoiceExtra extra)
            : base(context)
        {
            // The matter's language, when present, becomes the report language; otherwise the base
            // class value is kept.
            if (invoice != null && invoice.MatterRef != null && invoice.MatterRef.Language != null)
            {
                this.LanguageCode = invoice.MatterRef.Language.Code;
            }

            this.Invoice = invoice;
            this.RpExtra = extra;

            this.Title = "Facture";
            this.SubTitle = "";

            // With no invoice, MatterIds keeps whatever the base class set.
            if (invoice != null)
                this.MatterIds = new int[] { invoice.MatterId };

            // A template id of zero or less means no invoice model, so the report template stays
            // as the base class chose it.
            if (extra != null && extra.TemplateId > 0)
            {
                var template = Singleton<FinancialTemplateCreator>.Instance.Create(extra.TemplateId, this.Context);
                // Only invoice model definitions carry ReportTemplateIds; any other kind of
                // definition is ignored.
                if (template != null && template.Definition is OBVATO.Core.MetaData.InvoiceModelDef)
                {
                    OBVATO.Core.MetaData.InvoiceModelDef definition = template.Definition as OBVATO.Core.MetaData.InvoiceModelDef;

                    //get report file
                    if (definition.ReportTemplateIds != null && definition.ReportTemplateIds.Any())
                    {
                        OBVATO.Core.DocGenerator.DataObjects.ReportTemplateCollection collection = new OBVATO.Core.DocGenerator.DataObjects.ReportTemplateCollection(this.Context);

                        // Selects templates whose id is in the model's list and whose system id
                        // equals GetReportSystemId, so templates of other report kinds are
                        // excluded even if they are listed.
                        OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
                        criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DocGenerator.DataObjects.DocGeneratorEntity.ReportTemplate, OBVATO.Core.DataObjects.StandardAttributes.Id, definition.ReportTemplateIds.ToArray(), OBVATO.Core.Filter.Criterion.Operators.In, null));
                        criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DocGenerator.DataObjects.DocGeneratorEntity.ReportTemplate, OBVATO.Core.DocGenerator.DataObjects.ReportTemplateAttributes.SystemId, this.GetReportSystemId(), OBVATO.Core.Filter.Criterion.Operators.Equal, null));
                        collection.Load(criteria);
                        // Every matching template becomes an available file under the server
                        // report folder, and the first loaded one becomes TemplateRef; with no
                        // match, both keep their previous values.
                        if (collection.Any())
                        {
                            string basePath = JCPathHelper.GetJcSrvPathFromContext(this.Context, JCPathHelper.c_ReportModele);
                            this.m_AvailableTemplateFiles = collection.Select(x => System.IO.Path.Combine(basePath, x.Filename)).ToList();
                            this.TemplateRef = collection.FirstOrDefault();
                        }
                    }
                }
            }
        }

        //Wizard
        public ClientInvoiceReport(Context context, ClientTransaction invoice, IEnumerable<OBVATO.Core.DataObjects.Activity> activities, RpInvoiceExtra extra)
            : this(context, invoice, extra)
        {
            // Explicit activities take precedence over Invoice.InvoicedActivities in the
            // Activities getter.
            this.Activities = activities;
        }

        //Wizard
        public ClientInvoiceReport(ClientInvoiceWizardModel wizard) : this(wizard.Context, wizard.CreatedInvoice, wizard.GetInvoiceExtraInfo())
        {
            // Unlike FetchData, this constructor computes InvoicedToDate at once over
            // wizard.SrcMatterIds, so a later FetchData reuses these totals instead of recomputing
            // them over MatterIds.
            this.DefaultFileName = wizard.GetDefaultInvoiceFileName();

            this.InvoicedToDate = new RpInvoiceCumulative();
            OBVATO.Utilities.Helpers.DateRange range = new OBVATO.Utilities.Helpers.DateRange();

            // A default DateRange is used unless PreviousBalanceToday is set, in which case the
            // range ends today; that end also bounds the receivable computed below.
            if (this.RpExtra.PreviousBalanceToday)
            {
                range.End = DateTime.Today;
            }
            // Copies the wizard's adjustment remarks onto the extra so that RpClientInvoice
            // receives them with the other options.
            this.RpExtra.AdjustFeeJudicialRemark = wizard.AdjustementData.AdjustFeeJudicialRemark;
            this.RpExtra.AdjustFeeRemark = wizard.AdjustementData.AdjustFeeRemark;
            this.RpExtra.AdjustOutlayJudicialRemark = wizard.AdjustementData.AdjustOutlayJudicialRemark;
            this.RpExtra.AdjustOutlayRemark = wizard.AdjustementData.AdjustOutlayRemark;
            this.RpExtra.ChargeFeePercentageRemark = wizard.AdjustementData.ChargeFeePercentageRemark;

            var summary = OBVATO.Core.BusinessTools.Ledger.BTFinancial.ComputeClientBilledSummary(wizard.SrcMatterIds, wizard.Context, range);

            // Fee and outlay totals each add the regular and legal parts, and Invoiced adds both
            // plus the summed computed taxes. Example: fee 1,000, legal fee 200, outlay 50, legal
            // outlay 0 and taxes 150 give TotalFee 1,200, TotalOutlay 50 and Invoiced 1,400.
            this.InvoicedToDate.TotalFee = summary.Fee + summary.LegalFee;
            this.InvoicedToDate.TotalOutlay = summary.Outlay + summary.LegalOutlay;
            this.InvoicedToDate.Invoiced = summary.Fee + summary.LegalFee + summary.Outlay + summary.LegalOutlay + summary.Taxes.Sum(x => x.ComputedTax);
            this.InvoicedToDate.Interest = summary.Interest;
            this.InvoicedToDate.Paid = summary.ReceivedPayment;
            this.InvoicedToDate.Credit = summary.CreditNote;

            //A few addition
            this.InvoicedToDate.Radiation = summary.Radiation;
            this.InvoicedToDate.BadDebtProvision = summary.Provision;
            this.InvoicedToDate.Receivable = BTFinancial.ComputeReceivable(wizard.SrcMatterIds, wizard.Context, range.End);

            // Trust totals are taken once across all source matters and then again for each matter
            // in the loop, so TrustByMatter holds one entry per source id, in the wizard's order.
            var trustSummary = OBVATO.Core.BusinessTools.Ledger.BTFinancial.ComputeTrustSummary(wizard.SrcMatterIds, wizard.Context, range);
            this.InvoicedToDate.AdvanceFee = trustSummary.Fee;
            this.InvoicedToDate.AdvanceSettlement = trustSummary.Settlement;

            //Solde des avances de frais par dossier
            this.InvoicedToDate.TrustByMatter = new List<RpTrustByMatter>();

            foreach (int src in wizard.SrcMatterIds)
            {
                var item = new RpTrustByMatter(src, this.Context);
                // Reusing trustSummary here does not disturb the combined totals, which were
                // already copied out above.
                trustSummary = OBVATO.Core.BusinessTools.Ledger.BTFinancial.ComputeTrustSummary(new int[] { src }, wizard.Context, range);
                item.AdvanceFee = trustSummary.Fee;
                item.AdvanceSettlement = trustSummary.Settlement;
                this.InvoicedToDate.TrustByMatter.Add(item);
            }

            //Last invoice
            var invoices = new OBVATO.Core.DataObjects.SubLedgerTransactionCollection(wizard.Context);
            // Looks for the latest invoice or fake invoice on any source matter: results are
            // sorted by TransDate descending with nulls first and capped at one row. Unlike
            // FetchData, no upper date bound is applied even when PreviousBalanceToday is set.
            OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.MatterId, wizard.SrcMatterIds, OBVATO.Core.Filter.Criterion.Operators.In, null));
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.TransType, new OBVATO.Core.DataObjects.SubLedgerTransactionType[] { OBVATO.Core.DataObjects.SubLedgerTransactionType.Invoice, OBVATO.Core.DataObjects.SubLedgerTransactionType.FakeInvoice }, OBVATO.Core.Filter.Criterion.Operators.In, null));
            invoices.SortDescriptor.Add(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.TransDate, OBVATO.Core.DataObjects.SortOrder.DESC, OBVATO.Core.DataObjects.SortNullOptions.NullsFirst);
            invoices.MaxCount = 1;
            invoices.Load(criteria);
            // LastInvoice stays unset when the matters have no invoice.
            if (invoices.Any())
                this.InvoicedToDate.LastInvoice = invoices.First().TransDate;
        }


        /// <summary>
        /// Takes a serialized RpClientInvoice; the resulting m_Data makes FetchData return it
        /// directly, without reading Invoice or recomputing any totals.
        /// </summary>
        public ClientInvoiceReport(Context context, string data)
            : base(context)
        {
            this.m_Data = Stimulsoft.Base.Json.JsonConvert.DeserializeObject<RpClientInvoice>(data);
            // If deserialization yields null, no title, ids, logo or file name are set.
            if (this.m_Data != null)
            {
                //Set language
                if (this.m_Data.InvoiceId > 0)
                {
                    // The stored invoice is loaded only to pick its matter's language, which
                    // m_Data.Language can override below.
                    SubLedgerTransaction invoice = Singleton<SubLedgerTransactionCreator>.Instance.Create(this.m_Data.InvoiceId, this.Context);
                    if (invoice != null && invoice.MatterRef != null && invoice.MatterRef.Language != null)
                    {
                        this.LanguageCode = invoice.MatterRef.Language.Code;
                    }
                }

                //SetIds
                this.MatterIds = new int[] { this.m_Data.MatterMatterId };
                this.Title = "Facture " + this.m_Data.Number;

                //SetAttachment
                int bureauId = this.m_Data.MatterInfoBureauId;
                // The bureau of the invoice's matter selects the logo that SetLogo attaches to
                // m_Data.
                this.SetLogo("Invoice.jpg", bureauId, this.m_Data);

                // The name is formatted from ModelStrings.InvoiceFileName with the number and the
                // short date, and characters invalid in file names become underscores.
                this.DefaultFileName = OBVATO.Utilities.Helpers.FileHelper.ReplaceInvalidFileNameCharacters(string.Format(OBVATO.Business.Model.ModelStrings.InvoiceFileName, this.m_Data.Number, this.m_Data.InvoiceDate.ToShortDateString()), "_");
                // A language stored in the data takes precedence over the one read from the
                // invoice's matter.
                if (!string.IsNullOrEmpty(this.m_Data.Language))
                    this.LanguageCode = this.m_Data.Language;
            }
        }

        /// <summary>
        /// Also used by the preview constructor to limit the template lookup to templates of this
        /// report kind.
        /// </summary>
        public override int GetReportSystemId()
        {
            return 207; //RpInvoice
        }

        /// <summary>
        /// Pushes invoice values into the loader as RIN_ fields. Without m_Data it only marks the
        /// group loaded, so m_Data must first come from the JSON constructor or from FetchData. An
        /// invoiceId of 0 means m_Data.InvoiceId; that transaction supplies only the type and the
        /// recipient address.
        /// </summary>
        public void ApplyFieldValue(OBVATO.ValriRio.Fields.FieldLoader90 loader, int invoiceId = 0)
        {
            //groupe invoice
            loader.SetLoaded(OBVATO.ValriRio.Fields.JDFieldGroup.RIN);

            if (this.m_Data != null)
            {
                if (invoiceId == 0)
                {
                    invoiceId = this.m_Data.InvoiceId;
                }

                // The as cast gives null when the id does not load a ClientTransaction, and the
                // type and address fields are then skipped.
                ClientTransaction invoice = Singleton<SubLedgerTransactionCreator>.Instance.Create(invoiceId, loader.Context) as ClientTransaction;

                //The invoice
                loader.ForceFieldValue("RIN_Number", this.m_Data.Number);
                loader.ForceObjectValue("RIN_InvoiceDate", new OBVATO.ValriRio.Fields.DateFormatter(this.m_Data.InvoiceDate, "", loader.Context));
                if (invoice != null)
                    loader.ForceFieldValue("RIN_Type", invoice.TransType.GetEnumDescription());
                loader.ForceFieldValue("RIN_Message", this.m_Data.Remark);
                loader.ForceFieldValue("RIN_Object", this.m_Data.InvoiceObject);

                loader.ForceObjectValue("RIN_TecLimitDate", new OBVATO.ValriRio.Fields.DateFormatter(this.m_Data.TECLimitDate, "", loader.Context));

                // Cleared first so the address stays empty when no invoice or actor is found.
                loader.ForceValue("RIN_ToAddress", "");

                if (invoice != null && invoice.ActorRef != null)
                {
                    // The actor's first address is the default; the client record's corresponding
                    // address, when set, takes precedence.
                    OBVATO.Core.DataObjects.Address address = invoice.ActorRef.Addresses.FirstOrDefault();
                    var bo = OBVATO.Core.BusinessTools.BTActor.GetClientBO(invoice.ActorRef, false);
                    if (bo != null && bo.CorrespondingAddressRef != null)
                        address = bo.CorrespondingAddressRef;
                    loader.ForceObjectValue("RIN_ToAddress", new OBVATO.ValriRio.Fields.AddressFormatter(address, OBVATO.Core.BusinessTools.BTActor.IsMoralActorType(invoice.ActorRef)));
                }

                // Only the first GST-or-HST tax and the first other tax are printed; any further
                // taxes of either kind are not written to these fields.
                if (this.m_Data.Taxes != null)
                {
                    RpInvoiceTax tax = this.m_Data.Taxes.FirstOrDefault(x => OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.SystemId));
                    if (tax != null)
                    {
                        loader.ForceObjectValue("RIN_AdmGSTMnt", new OBVATO.ValriRio.Fields.AmountFormatter(tax.TaxablesMnt, "N2", loader.Context));
                        loader.ForceFieldValue("RIN_GSTNo", tax.Number);
                        loader.ForceObjectValue("RIN_TaxGSTMnt", new OBVATO.ValriRio.Fields.AmountFormatter(tax.Amount, "N2", loader.Context));
                    }

                    RpInvoiceTax tax2 = this.m_Data.Taxes.FirstOrDefault(x => !OBVATO.Core.BusinessTools.Ledger.BTTax.IsGSTOrHST(x.SystemId));
                    if (tax2 != null)
                    {
                        loader.ForceObjectValue("RIN_AdmPSTMnt", new OBVATO.ValriRio.Fields.AmountFormatter(tax2.TaxablesMnt, "N2", loader.Context));
                        loader.ForceFieldValue("RIN_PSTNo", tax2.Number);
                        loader.ForceObjectValue("RIN_TaxPSTMnt", new OBVATO.ValriRio.Fields.AmountFormatter(tax2.Amount, "N2", loader.Context));
                    }
                }

                loader.ForceObjectValue("RIN_BeforeTaxMnt", new OBVATO.ValriRio.Fields.AmountFormatter(this.m_Data.BeforeTaxMnt, "N2", loader.Context));
                loader.ForceObjectValue("RIN_TotalMnt", new OBVATO.ValriRio.Fields.AmountFormatter(this.m_Data.InvoicedMnt, "N2", loader.Context));

                // Optional amounts that are not printed are forced to an empty string rather than
                // left unset, so the field shows blank.
                if (this.m_Data.OptionsPrintAdvance)
                    loader.ForceObjectValue("RIN_AdvanceMnt", new OBVATO.ValriRio.Fields.AmountFormatter(this.m_Data.AdvanceMnt, "N2", loader.Context));
                else
                    loader.ForceFieldValue("RIN_AdvanceMnt", "");

                if (this.m_Data.OptionsPrintPreviousBalance)
                    loader.ForceObjectValue("RIN_PrevBalanceMnt", new OBVATO.ValriRio.Fields.AmountFormatter(this.m_Data.PrevBalanceMnt, "N2", loader.Context));
                else
                    loader.ForceFieldValue("RIN_PrevBalanceMnt", "");

                loader.ForceObjectValue("RIN_ToBePaidMnt", new OBVATO.ValriRio.Fields.AmountFormatter(this.m_Data.PayableMnt, "N2", loader.Context));

                decimal Hour;
                //Honoraires
                if (this.m_Data.OptionsPrintTotalTime)
                {
                    //Total du temps
                    Hour = this.m_Data.Details.Sum(x => x.Hour);
                    // The total above sums Hour over every detail, outlays included, and prints
                    // with two decimals; for example 1.5 and 2.25 give 3.75.
                    loader.ForceFieldValue("RIN_FeeTime", Hour.ToString("0.00"));
                }
                else
                {
                    loader.ForceFieldValue("RIN_FeeTime", "");
                }

                // The fee total sums only details that are not outlays.
                decimal Amount = this.m_Data.Details.Where(x => !x.IsOutlay).Sum(x => x.Amount);
                loader.ForceObjectValue("RIN_FeeTotMnt", new OBVATO.ValriRio.Fields.AmountFormatter(Amount, "N2", loader.Context));

                //get all feePerLine
                StringBuilder sbFeePerLine = new StringBuilder();
                StringBuilder sbFeePerLineDetail = new StringBuilder();
                // Each fee row is date, description, amount, time and initials, tab-separated; a
                // column hidden by its option is emitted as an empty string so the tab positions
                // stay fixed.
                string template = "{0}\t{1}\t{2}\t{3}\t{4}";
                foreach (var t in this.m_Data.Details.Where(x => !x.IsOutlay))
                {
                    // A missing date is formatted as the DateTime default value unless the date
                    // column is hidden.
                    string detailDate = t.DetailDate.GetValueOrDefault().ToString(loader.Context.ApplicationSettings.DateFormat);
                    if (!this.m_Data.OptionsPrintFeeDate)
                        detailDate = "";
                    // Zero amounts are blanked only when amounts are printed and OptionsPrintZero
                    // is off.
                    string amount = t.Amount.AmountToString(false);
                    if (!this.m_Data.OptionsPrintFeeAmount)
                        amount = "";
                    else if (!this.m_Data.OptionsPrintZero && t.Amount.AmountIsZero())
                        amount = "";

                    // Activity time is the sum of its time entries and a zero prints as blank;
                    // entries of 0.5 and 1.25 give 1.75.
                    Hour = t.TimeEntries.Sum(x => x.Hour);
                    string time = Hour.AmountIsNotZero() ? Hour.ToString("0.00") : "";
                    if (!this.m_Data.OptionsPrintActivityTime)
                        time = "";

                    // The summary row uses the detail's LawyerCode, while the per-entry rows below
                    // use each entry's PriceCode.
                    string lawyer = t.LawyerCode;
                    if (!this.m_Data.OptionsPrintEmployeeInitial)
                        lawyer = "";

                    sbFeePerLine.AppendLine(string.Format(template, detailDate, t.Description.RemoveNewLine("\u000b"), amount, time, lawyer));
                    // RIN_FeeContentDetail gets the same single row when an activity has at most
                    // one entry. Otherwise the first entry's row carries the date, description and
                    // amount with that entry's own time, and later entries fill only time and
                    // initials. Example: entries of 1.0, 0.5 and 0.25 give three rows, and only
                    // the first shows the description.
                    if (t.TimeEntries.Count <= 1)
                    {
                        sbFeePerLineDetail.AppendLine(string.Format(template, detailDate, t.Description.RemoveNewLine("\u000b"), amount, time, lawyer));
                    }
                    else
                    {
                        bool bFirst = true;
                        foreach (var entry in t.TimeEntries)
                        {
                            Hour = entry.Hour;
                            time = Hour.AmountIsNotZero() ? Hour.ToString("0.00") : "";
                            if (!this.m_Data.OptionsPrintActivityTime)
                                time = "";

                            lawyer = entry.PriceCode;
                            if (!this.m_Data.OptionsPrintEmployeeInitial)
                                lawyer = "";

                            if (bFirst)
                            {
                                bFirst = false;
                                sbFeePerLineDetail.AppendLine(string.Format(template, detailDate, t.Description.RemoveNewLine("\u000b"), amount, time, lawyer));
                            }
                            else
                            {
                                sbFeePerLineDetail.AppendLine(string.Format(template, "", "", "", time, lawyer));
                            }
                        }
                    }
                }

                // TrimEnd over the newline characters strips the break left by the last
                // AppendLine, so no empty trailing row appears.
                loader.ForceFieldValue("RIN_FeeContent", sbFeePerLine.ToString().TrimEnd(Environment.NewLine.ToArray()));
                loader.ForceFieldValue("RIN_FeeContentDetail", sbFeePerLineDetail.ToString().TrimEnd(Environment.NewLine.ToArray()));


                //déboursés
                Amount = this.m_Data.Details.Where(x => x.IsOutlay).Sum(x => x.Amount);
                // Outlays are totalled in full, then split into taxable and non-taxable totals, so
                // the last two add up to the first.
                loader.ForceObjectValue("RIN_DisbursTotMnt", new OBVATO.ValriRio.Fields.AmountFormatter(Amount, "N2", loader.Context));

                //déboursés
                Amount = this.m_Data.Details.Where(x => x.IsOutlay && x.IsTaxable).Sum(x => x.Amount);
                loader.ForceObjectValue("RIN_DisbursTXTotMnt", new OBVATO.ValriRio.Fields.AmountFormatter(Amount, "N2", loader.Context));


                //déboursés
                Amount = this.m_Data.Details.Where(x => x.IsOutlay && !x.IsTaxable).Sum(x => x.Amount);
                loader.ForceObjectValue("RIN_DisbursNXTotMnt", new OBVATO.ValriRio.Fields.AmountFormatter(Amount, "N2", loader.Context));

                //get all Disburses
                StringBuilder sbDisburses = new StringBuilder();
                StringBuilder sbDisburses_Tax = new StringBuilder();
                StringBuilder sbDisburses_nonTax = new StringBuilder();

                // Outlay rows have only date, description and amount; unlike fees, there is no
                // option to hide the amount, only zero blanking.
                template = "{0}\t{1}\t{2}";
                foreach (var t in this.m_Data.Details.Where(x => x.IsOutlay))
                {
                    string detailDate = t.DetailDate.GetValueOrDefault().ToString(loader.Context.ApplicationSettings.DateFormat);
                    if (!this.m_Data.OptionsPrintOutlayDate)
                        detailDate = "";
                    string amount = t.Amount.AmountToString(false);
                    if (!this.m_Data.OptionsPrintZero && t.Amount.AmountIsZero())
                        amount = "";

                    string strLine = string.Format(template, detailDate, t.Description.RemoveNewLine("\u000b"), amount);
                    sbDisburses.AppendLine(strLine);
                    // Each outlay row goes to the full list and to exactly one of the taxable or
                    // non-taxable lists.
                    if (t.IsTaxable)
                        sbDisburses_Tax.AppendLine(strLine);
                    else
                        sbDisburses_nonTax.AppendLine(strLine);
                }
                loader.ForceFieldValue("RIN_DisbursContent", sbDisburses.ToString().TrimEnd(Environment.NewLine.ToArray()));
                loader.ForceFieldValue("RIN_DisbursTXContent", sbDisburses_Tax.ToString().TrimEnd(Environment.NewLine.ToArray()));
                loader.ForceFieldValue("RIN_DisbursNXContent", sbDisburses_nonTax.ToString().TrimEnd(Environment.NewLine.ToArray()));

                //Ventilation
                StringBuilder sbVent = new StringBuilder();
                // With ventilation off, the field is still written, as an empty string.
                if (this.m_Data.OptionsPrintVentilation)
                {
                    template = "{0}\t{1}\t{2}";
                    foreach (var t in this.m_Data.Ventilations)
                    {
                        // Each row is lawyer name, hours (blank when zero) and rate, with a
                        // per-hour suffix chosen by loader.IsFrench.
                        sbVent.AppendLine(string.Format(template, t.LawyerName, t.Hour.AmountIsNotZero() ? t.Hour.ToString("0.00") : "", t.PriceValue.AmountToString(false) + (loader.IsFrench ? "/hre" : "/hr")));
                    }
                }
                loader.ForceFieldValue("RIN_VentHon", sbVent.ToString().TrimEnd(Environment.NewLine.ToArray()));


                //Payer And Address
                StringBuilder sbPayerAddress = new StringBuilder();
                // Each payer gives a name line followed by an address line; payers without an
                // actor are skipped here and in the distribution below.
                template = "{0}" + Environment.NewLine + "{1}";
                foreach (var t in this.m_Data.Payers.Where(x => x.Actor != null))
                {
                    sbPayerAddress.AppendLine(string.Format(template, t.Actor.FirstAndLastName, t.Actor.FirstAddress));
                }
                loader.ForceFieldValue("RIN_PayerAndAdr", sbPayerAddress.ToString().TrimEnd(Environment.NewLine.ToArray()));


                //Payer and amount
                sbPayerAddress = new StringBuilder();
                template = "{0}\t{1}\t{2}";
                foreach (var t in this.m_Data.Payers.Where(x => x.Actor != null))
                {
                    // A positive fixed PayAmount is printed through both AmountToString(true) and
                    // AmountToString(false); a zero, negative or missing amount falls to the
                    // percentage branch.
                    if (t.PayAmount.GetValueOrDefault(0) > 0)
                    {
                        sbPayerAddress.AppendLine(string.Format(template, t.Actor.FirstAndLastName, t.PayAmount.Value.AmountToString(true), t.PayAmount.Value.AmountToString(false)));
                    }
                    else
                    {
                        // With no positive fixed amount, the payer's share is InvoicedMnt *
                        // percent / 100, and a missing percent counts as 100. Example: 1,000.00 at
                        // 40 gives "40.00%" and 400.00, while a null percent gives "100.00%" and
                        // 1,000.00.
                        sbPayerAddress.AppendLine(string.Format(template, t.Actor.FirstAndLastName, t.PayPercent.GetValueOrDefault(100).ToString("0.00") + "%", ((this.m_Data.InvoicedMnt * t.PayPercent.GetValueOrDefault(100)) / 100).AmountToString(false)));
                    }
                }
                loader.ForceFieldValue("RIN_PayerDist", sbPayerAddress.ToString().TrimEnd(Environment.NewLine.ToArray()));
            }
        }

        /// <summary>
        /// The as cast passes null to the logo helper when the argument is not an RpClientInvoice.
        /// </summary>
        public override DataSet ObjectsAsDataset(object data)
        {
            return SetLogoAsDataset(data as RpClientInvoice);
        }

        /// <summary>
        /// Builds the DataSet once and caches it in m_data; later calls reuse it unless forced. The
        /// logo bytes are removed before conversion and then written directly into the first row of
        /// the Data table, and HasLogo records whether a non-empty logo existed.
        /// </summary>
        public override void AssignReportData(Stimulsoft.Report.StiReport report, OBVATO.Core.Types.IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?), bool forced = false)
        {
            if (forced || this.m_data == null)
            {
                byte[] logo = null;
                // FetchData may return the cached m_Data, so the logo is put back on it afterwards
                // to leave that shared object as it was.
                RpClientInvoice rpData = this.FetchData(progress) as RpClientInvoice;
                if (rpData != null)
                {
                    logo = rpData.Logo;
                    rpData.Logo = new byte[0];
                    rpData.HasLogo = logo != null && logo.Length > 0;
                }

                var converter = new Stimulsoft.Report.Dictionary.StiBusinessObjectToDataSet();
                this.m_data = converter.ConvertBusinessObjectToDataSet(this.DataName, rpData);

                //force img since Stimulsoft.Report can handle null.
                rpData.Logo = logo;
                string tableName = "Data";
                // The table name matches DataName, under which the converter registered the
                // object.
                var dataTable = this.m_data.Tables.OfType<DataTable>().FirstOrDefault(x => x.TableName == tableName);
                dataTable.Rows[0].SetField("Logo", logo);
            }
            // Registration and dictionary synchronization run on every call, cached or not, so
            // each report given to this method receives the data.
            report.RegData(this.m_data);
            report.Dictionary.Synchronize();
            foreach (Stimulsoft.Report.Dictionary.StiDataSource datasource in report.DataSources)
            {
                foreach (Stimulsoft.Report.Dictionary.StiDataColumn column in datasource.Columns)
                {
                    //This is use to fix the bug when Stimulsoft.Report is down casting DateTime? (no value) to minDate
                    if (column.Type == typeof(DateTime)) column.Type = typeof(DateTime?);
                }
            }
        }

        /// <summary>
        /// Returns m_Data when it is present. With no invoice, it returns an empty RpClientInvoice
        /// without caching it. Otherwise it fills InvoicedToDate if missing, builds and caches
        /// m_Data and attaches the logo; changing Invoice, Activities or RpExtra after that has no
        /// effect.
        /// </summary>
        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            if (m_Data != null)
                return m_Data;
            else if (this.Invoice == null)
            {
                return new RpClientInvoice((ClientTransaction)null, (IEnumerable<OBVATO.Core.DataObjects.Activity>)null, (IEnumerable<int>)null, (RpInvoiceExtra)null, (RpInvoiceCumulative)null, false);
            }
            else
            {
                // Same computation as the wizard constructor, but over this.MatterIds, which the
                // preview constructor sets to the invoice's matter.
                if (this.InvoicedToDate == null)
                {
                    this.InvoicedToDate = new RpInvoiceCumulative();
                    OBVATO.Utilities.Helpers.DateRange range = new OBVATO.Utilities.Helpers.DateRange();

                    if (RpExtra != null && RpExtra.PreviousBalanceToday)
                    {
                        range.End = DateTime.Today;
                    }

                    var summary = OBVATO.Core.BusinessTools.Ledger.BTFinancial.ComputeClientBilledSummary(this.MatterIds, this.Context, range);

                    this.InvoicedToDate.TotalFee = summary.Fee + summary.LegalFee;
                    this.InvoicedToDate.TotalOutlay = summary.Outlay + summary.LegalOutlay;
                    this.InvoicedToDate.Invoiced = summary.Fee + summary.LegalFee + summary.Outlay + summary.LegalOutlay + summary.Taxes.Sum(x => x.ComputedTax);
                    this.InvoicedToDate.Interest = summary.Interest;
                    this.InvoicedToDate.Paid = summary.ReceivedPayment;
                    this.InvoicedToDate.Credit = summary.CreditNote;

                    //A few addition
                    this.InvoicedToDate.Radiation = summary.Radiation;
                    this.InvoicedToDate.BadDebtProvision = summary.Provision;
                    this.InvoicedToDate.Receivable = BTFinancial.ComputeReceivable(this.MatterIds, this.Context, range.End);

                    var trustSummary = OBVATO.Core.BusinessTools.Ledger.BTFinancial.ComputeTrustSummary(this.MatterIds, this.Context, range);
                    this.InvoicedToDate.AdvanceFee = trustSummary.Fee;
                    this.InvoicedToDate.AdvanceSettlement = trustSummary.Settlement;

                    //Solde des avances de frais par dossier
                    this.InvoicedToDate.TrustByMatter = new List<RpTrustByMatter>();

                    foreach (int src in this.MatterIds)
                    {
                        var item = new RpTrustByMatter(src, this.Context);
                        trustSummary = OBVATO.Core.BusinessTools.Ledger.BTFinancial.ComputeTrustSummary(new int[] { src }, this.Context, range);
                        item.AdvanceFee = trustSummary.Fee;
                        item.AdvanceSettlement = trustSummary.Settlement;
                        this.InvoicedToDate.TrustByMatter.Add(item);
                    }

                    //Last invoice
                    var invoices = new OBVATO.Core.DataObjects.SubLedgerTransactionCollection(this.Context);
                    OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
                    // Unlike the wizard constructor, this lookup filters on the invoice's own
                    // matter and, when the range has an end, compares TransDate to it with
                    // LowerThan.
                    criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.MatterId, this.Invoice.MatterId, OBVATO.Core.Filter.Criterion.Operators.Equal, null));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.TransType, new OBVATO.Core.DataObjects.SubLedgerTransactionType[] { OBVATO.Core.DataObjects.SubLedgerTransactionType.Invoice, OBVATO.Core.DataObjects.SubLedgerTransactionType.FakeInvoice }, OBVATO.Core.Filter.Criterion.Operators.In, null));
                    if (range.End.HasValue)
                        criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.TransDate, range.End, OBVATO.Core.Filter.Criterion.Operators.LowerThan, null));
                    invoices.SortDescriptor.Add(OBVATO.Core.DataObjects.LedgerEntity.SubLedgerTransaction, OBVATO.Core.DataObjects.SubLedgerTransactionAttributes.TransDate, OBVATO.Core.DataObjects.SortOrder.DESC, OBVATO.Core.DataObjects.SortNullOptions.NullsFirst);
                    invoices.MaxCount = 1;
                    invoices.Load(criteria);
                    if (invoices.Any())
                        this.InvoicedToDate.LastInvoice = invoices.First().TransDate;
                }

                IEnumerable<int> matterIds = this.MatterIds;
                // For a matter whose type system id is 20, the child matters' ids are appended so
                // RpClientInvoice covers them too; the cumulative totals above still use MatterIds
                // alone.
                if (Invoice.MatterRef.MatterTypeSystemId == 20)
                {
                    matterIds = matterIds.Concat(Invoice.MatterRef.Childs.Select(x => x.Id));
                }


                m_Data = new RpClientInvoice(Invoice, Activities, matterIds, RpExtra, InvoicedToDate, this.IncludeZeroTimeEntry);
                // Storing the language in the data lets a serialized copy carry it, since the JSON
                // constructor reads m_Data.Language back.
                m_Data.Language = this.LanguageCode;

                //SetAttachment
                int bureauId = this.m_Data.MatterInfoBureauId;
                this.SetLogo("Invoice.jpg", bureauId, this.m_Data);

                return m_Data;
            }
        }

        /// <summary>
        /// Null until the JSON constructor or FetchData fills it.
        /// </summary>
        public RpClientInvoice Data
        {
            get
            {
                return this.m_Data;
            }
        }

        public override long GetCount()
        {
            return 0;
        }

        /// <summary>
        /// Matches the literal table name that AssignReportData searches for when it writes the
        /// logo.
        /// </summary>
        public override string DataName
        {
            get
            {
                return "Data";
            }
        }

        /// <summary>
        /// Like the other setters here, it assigns only when the reference differs; setting it
        /// after FetchData has cached m_Data does not change the report.
        /// </summary>
        public ClientTransaction Invoice
        {
            get
            {
                return this.m_Invoice;
            }
            set
            {
                if (!object.ReferenceEquals(this.m_Invoice, value))
                {
                    this.m_Invoice = value;
                }
            }
        }

        public InvoiceDraft InvoiceDraft
        {
            get
            {
                return this.m_InvoiceDraft;
            }
            set
            {
                if (!object.ReferenceEquals(this.m_InvoiceDraft, value))
                {
                    this.m_InvoiceDraft = value;
                }
            }
        }

        /// <summary>
        /// Falls back to the invoice's invoiced activities when none were supplied.
        /// </summary>
        public IEnumerable<OBVATO.Core.DataObjects.Activity> Activities
        {
            get
            {
                if (this.m_Activities == null)
                    return Invoice.InvoicedActivities;
                else
                    return this.m_Activities;
            }
            set
            {
                if (!object.ReferenceEquals(this.m_Activities, value))
                {
                    this.m_Activities = value;
                }
            }
        }

        public RpInvoiceExtra RpExtra
        {
            get
            {
                return this.m_RpExtra;
            }
            set
            {
                if (!object.ReferenceEquals(this.m_RpExtra, value))
                {
                    this.m_RpExtra = value;
                }
            }
        }

        /// <summary>
        /// Setting this before FetchData runs makes FetchData skip its own cumulative computation.
        /// </summary>
        public RpInvoiceCumulative InvoicedToDate
        {
            get
            {
                return this.m_InvoicedToDate;
            }
            set
            {
                if (!object.ReferenceEquals(this.m_InvoicedToDate, value))
                {
                    this.m_InvoicedToDate = value;
                }
            }
        }

        /// <summary>
        /// Passed to RpClientInvoice when FetchData builds the data; it has no effect once m_Data
        /// exists.
        /// </summary>
        public bool IncludeZeroTimeEntry { get; set; }
    }
}
