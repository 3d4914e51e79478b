/*
 * Turns a journal entry into a report object whose posting rows skip deleted and fake postings and
 * put debits before credits. The totals are computed on each read from those rows, so they cover
 * only the postings shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// An entry of the general journal with its postings (debits first, then credits).
    /// </summary>
    public class RpGLTransaction
    {
        public RpGLTransaction(GLTransaction data)
        {
            // Created before the null check, so Postings is never null, even for an empty entry.
            Postings = new List<RpPostingAndTransRow>();
            if (data == null)
                return;

            Id = data.Id;
            Number = data.Number;
            Reference = data.Reference;
            Description = data.Description;
            // A missing date becomes DateTime.MinValue.
            TransDate = data.TransDate.GetValueOrDefault();
            InternalTransType = data.TransType;
            TransType = data.TransType.GetEnumDescription();

            Postings.AddRange(data.Postings
                .Where(x => !x.IsDeleted && !x.IsFakePosting)
                .OrderBy(x => x.Debit.AmountIsZero() ? 1 : 0)
                .ThenBy(x => x.Id)
                .Select(x => new RpPostingAndTransRow(x)));
        }

        public int Id { get; set; }
        public string Number { get; set; }
        public string Reference { get; set; }
        public string Description { get; set; }
        public DateTime TransDate { get; set; }
        public string TransType { get; set; }
        public GLTransactionType InternalTransType { get; set; }
        public List<RpPostingAndTransRow> Postings { get; set; }

        public decimal TotalDebit
        {
            get { return Postings.Sum(x => x.Debit); }
        }

        public decimal TotalCredit
        {
            get { return Postings.Sum(x => x.Credit); }
        }
    }
}
