/*
 * Copies the display fields of one sub-ledger transaction into a flat row for journal reports,
 * turning the type enum into its description text and filling gaps with fallbacks.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpAPJournalTransaction
    {
        public RpAPJournalTransaction(SubLedgerTransaction trans)
        {
            Id = trans.Id;
            TransNumber = trans.Number;
            // A transaction with no date gets DateTime.MinValue here, not null.
            TransDate = trans.TransDate.GetValueOrDefault();
            TransType = trans.TransType.GetEnumDescription();
            Reference = trans.Reference;
            Description = trans.Description;
            // A null or empty description falls back to the linked GL transaction's description,
            // when one exists.
            if (string.IsNullOrEmpty(Description) && trans.GLTransactionRef != null) Description = trans.GLTransactionRef.Description;
            IsCanceled = trans.IsCanceled;
            // With no linked check this is an empty string, not null.
            CheckNumber = trans.Check != null ? trans.Check.Number : string.Empty;
        }

        public int Id { get; set; }

        public string TransNumber { get; set; }

        public DateTime TransDate { get; set; }

        public string TransType { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }

        public bool IsCanceled { get; set; }

        public string CheckNumber { get; set; }

    }
}
