/*
 * Holds the rows of a matter invoicing-preferences report for one matter number.
 * BTMatterPreferencesReportItems is a list of BTMatterPreferencesReportItem rows filled through
 * SetRow, which reuses row i when it exists or appends a new row whose MatterNumber is the list's
 * Number. Every preference, including credit limit, taxes and the yes-or-no style options, is held
 * as a string.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.BusinessTools
{
    public class BTMatterPreferencesReportItems : List<BTMatterPreferencesReportItem>
    {
        public BTMatterPreferencesReportItems(string number)
        {
            Number = number;
        }

        public string Number { get; set; }

        /// <summary>
        /// A new row is always appended at index Count, whatever i is, and a negative i makes the
        /// indexer throw. A null init leaves the row unchanged.
        /// </summary>
        public void SetRow(int i, Action<BTMatterPreferencesReportItem> init)
        {
            BTMatterPreferencesReportItem row = null;
            if (i < Count)
            {
                row = this[i];
            }
            else
            {
                // Only MatterNumber is preset here, and later changes to Number do not reach rows
                // that already exist.
                row = new BTMatterPreferencesReportItem()
                {
                    MatterNumber = Number
                };
                Add(row);
            }
            if (init != null)
                init(row);
        }
    }

    public class BTMatterPreferencesReportItem
    {
        public BTMatterPreferencesReportItem()
        {

        }

        public int MatterId { get; set; }

        public string MatterNumber { get; set; }
        public string Description { get; set; }
        public string MatterType { get; set; }

        public string ClientNumber { get; set; }
        public string ClientName { get; set; }

        public string Office { get; set; }
        public string ERCName { get; set; }
        public string ERDName { get; set; }

        public string CreditLimit { get; set; }
        public string ClientInvoicingNote { get; set; }
        public string MatterInvoicingNote { get; set; }
        public string InvoicingTemplate { get; set; }
        public string InvoiceProjectTemplate { get; set; }
        public string AccountStatementTemplate { get; set; }
        public string Taxes { get; set; }
        public string HasFeeImpositions { get; set; }
        public string HasRestrictFeeImposition { get; set; }
        public string HasLEDES { get; set; }
        public string UseJurisZone { get; set; }
        public string UseJurisZoneStatement { get; set; }
        public string ManageAccountStatement { get; set; }
        public string AllowBankTransfer { get; set; }
        public string PreauthorizedWithdrawl { get; set; }
    }
}
