/*
 * Produces LEDES 1998BI version 2 files by reusing the v1 creator and changing only the header row
 * and the per-activity tax columns. For each activity the base fill runs first. If the invoice has
 * taxes, the activity's taxes are then recomputed at the invoice date to set the line tax rate,
 * tax total and tax type, and the tax total is added into the line total. The tax type comes from
 * office-configured tax parameters when present, otherwise from a fixed table keyed by division
 * abbreviation.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public class LEDES1998BIv2FileCreator : LEDES1998BIv1FileCreator, ILedesFileCreator
    {
        public LEDES1998BIv2FileCreator()
        {
            // Setting IsBIv2 here makes FillActivityData below fold the line tax into LI_Total.
            IsBIv2 = true;
        }

        /// <summary>
        /// Replaces the v1 header, so the first row holds only the format marker string.
        /// </summary>
        protected override List<string> GetFirstRow()
        {
            return new List<string>() { "LEDES98BI V2" };
        }

        internal override void FillActivityData(LEDES1998BIRow data, Activity activity, ClientTransaction invoice)
        {
            base.FillActivityData(data, activity, invoice);

            // Activities on untaxed invoices, or on invoices whose tax list is empty, keep the v1
            // values, and the tax columns stay at their defaults.
            if (invoice.Taxes != null && invoice.Taxes.Taxes.Any())
            {
                var activityTax = BTSubLedgerTransaction.ComputeActivityTaxes(activity, invoice.MatterRef, invoice.TransDate.GetValueOrDefault(), false);
                if (activityTax != null && activityTax.Any())
                {
                    // Each tax's rate in force on the invoice date is looked up, and only
                    // VariableTaxRate entries count. Their values are summed, so taxes with values
                    // 5 and 9.975 give a line rate of 14.975.
                    data.LITaxRate = activityTax.Select(x => x.GetTax(invoice.Context).Rates.Get(invoice.TransDate.GetValueOrDefault())).OfType<VariableTaxRate>().Sum(x => x.Value);
                    data.LITaxTotal = activityTax.Sum(x => x.ComputedTax);
                    if (IsBIv2)
                    {
                        // This makes the line total tax-inclusive: a 100.00 line with 13.00
                        // computed tax is written as 113.00.
                        data.LI_Total += data.LITaxTotal;
                    }
                    data.LITaxType = GetTaxType(invoice);
                }
            }
        }

        /// <summary>
        /// Picks the tax type code in this order. An office-configured non-empty TaxName for the
        /// matter's tax division wins. Next, an empty string is returned when the matter has no tax
        /// group or a no-tax group. Otherwise the code comes from the division abbreviation, and a
        /// missing or unmapped division gives an empty string.
        /// </summary>
        private string GetTaxType(ClientTransaction invoice)
        {

            Division invDiv = BTTax.GetTaxDivision(invoice.Context, invoice.MatterRef);
            if (invDiv != null && OfficeTracker != null && OfficeTracker.TaxParams != null)
            {
                TaxParams taxData = null;
                taxData = OfficeTracker.TaxParams.FirstOrDefault(x => x.DivisionId == invDiv.Id && !string.IsNullOrEmpty(x.TaxName));
                if (taxData != null)
                {
                    return taxData.TaxName;
                }
            }
            TaxGroup taxGroup = BTTax.GetTaxGroup(invoice.MatterRef);
            if (taxGroup == null || taxGroup.Type.SystemId == TaxGroupTypeId.NoTax)
            {
                return "";
            }
            var old = true;
            // Abbreviations not listed below fall through to the empty string at the end.
            if (invDiv != null)
            {
                switch (invDiv.Abbreviation)
                {
                    case "AB":
                    case "YT":
                    case "NT":
                    case "NU":
                        return "GST";

                    case "BC":
                        if (old) return "GSTPSTBC";
                        return "GST";
                    case "MB":
                        if (old) return "GSTPSTMB";
                        return "GST";
                    case "NB":
                        return "HSTNB";
                    case "NL":
                        return "HSTNGL";
                    case "NS":
                        return "HSTNS";
                    case "ON":
                        return "HSTON";
                    case "PE":
                        return "HSTPEI";
                    case "QC":
                        return "GSTQST";
                    case "SK":
                        if (old) return "GSTPSTSK";
                        return "GST";
                }
            }
            return "";
        }

        /// <summary>
        /// Builds one default TaxParams per division of the country whose abbreviation is "ca" in
        /// any letter case. Each entry has TaxeId 0 and a DefaultValue taken from the same
        /// abbreviation table GetTaxType uses, and divisions outside the table get an empty value.
        /// The list is empty when either the country or the GST/PST tax group classification is not
        /// found.
        /// </summary>
        public static List<TaxParams> GetTaxParams(Context m_Context)
        {
            CountryCollection cc = new CountryCollection(m_Context);
            cc.Load();
            Country country = cc.FirstOrDefault(x => x.Abbreviation.ToLower() == "ca");

            ClassificationItem taxGroupClassification = BTTax.GetAvailableTaxGroupClassification(m_Context).FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);

            List<TaxParams> taxes = new List<TaxParams>();

            if (country != null && taxGroupClassification != null)
            {
                foreach (Division div in country.Divisions)
                {
                    var taxGroup = BTTax.GetTaxGroup(taxGroupClassification, div, m_Context);
                    TaxParams taxParams = new TaxParams();
                    taxParams.DivisionId = div.Id;
                    taxParams.TaxeId = 0;
                    string taxType = "";
                    switch (div.Abbreviation)
                    {
                        case "AB":
                        case "YT":
                        case "NT":
                        case "NU":
                            taxType = "GST";
                            break;

                        case "BC":
                            taxType = "GSTPSTBC";
                            break;
                        case "MB":
                            taxType = "GSTPSTMB";
                            break;
                        case "NB":
                            taxType = "HSTNB";
                            break;
                        case "NL":
                            taxType = "HSTNGL";
                            break;
                        case "NS":
                            taxType = "HSTNS";
                            break;
                        case "ON":
                            taxType = "HSTON";
                            break;
                        case "PE":
                            taxType = "HSTPEI";
                            break;
                        case "QC":
                            taxType = "GSTQST";
                            break;
                        case "SK":
                            taxType = "GSTPSTSK";
                            break;
                    }
                    taxParams.DefaultValue = taxType;
                    taxes.Add(taxParams);
                }
            }
            return taxes;
        }
    }
}
