/*
 * Turns a batch of pre-authorized payment entries into fixed-width 1464-character text records and
 * offers static helpers for invoice-draft reports. Cpa005FileBuilder writes one A header, then C
 * records for entries on matters of type 14 and D records for all other entries, then one Z
 * trailer with per-type counts and sums. Each record class formats its own fields through the
 * padding helpers in Cpa005Row. BTInvoiceDraft turns search words, filters and extra criteria into
 * one Criteria tree for report loading, id listing, counting and filter syncing. It also loads,
 * creates or deletes the invoice draft of one matter.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// Assembles the full record list for one file number; the ledger module supplies the
    /// organization, data-center and return-account settings copied into every record.
    /// </summary>
    public class Cpa005FileBuilder
    {
        /// <summary>
        /// The ledger module is looked up once here, so every row built later by this instance uses
        /// the settings read at construction time.
        /// </summary>
        public Cpa005FileBuilder(Context context, string fileNo)
        {
            Ledger = LedgerModule.GetLedgerModule(context);
            FileNo = fileNo;
        }

        public string FileNo {get; set;}
        private LedgerModule Ledger {get; set;}

        /// <summary>
        /// Each tuple pairs a payment entry with the reference text written into its segment. The
        /// sequence is enumerated three times (one Any, two Where), so a lazy source is evaluated
        /// three times. On empty input the result is just the A row and a Z row with record number
        /// 2 and zero totals.
        /// </summary>
        public string[] CreateCpa005FileRows(IEnumerable<Tuple<PPAInfo, string>> tuples)
        {
            var rows = new List<string>();
            var row_A = new Cpa005_A();

            // If even one entry is on a type-14 matter, the credit organization id is used in
            // every record of the file, including the D records for the other entries.
            if (tuples.Any(x => x.Item1.MatterRef.MatterTypeSystemId == 14)) // Tuaras de cartes de crédits
            {
                row_A.OrganizationId = Ledger.PPACreditOrganizationId;
            }
            else
            {
                row_A.OrganizationId = Ledger.PPAOrganizationId;
            }
            row_A.FileNo = FileNo;
            // The header date is taken when the rows are built, not from any entry; the Date
            // helper turns it into the six-character year and day-of-year form.
            row_A.CreationDate = DateTime.Today;
            row_A.DataCenter = Ledger.PPADataCenter;
            row_A.MoneyCodeId = "CAD";

            rows.Add(row_A.GetRow());

            // Counts the slots already filled in the current C or D row; it returns to 0 after the
            // sixth slot so the next entry opens a new row.
            int segmentCounter = 0; // 6 segments per rows 
            var row_Z = new Cpa005_Z();

            // type C rows
            Cpa005_C row_C = null;
            // Only type-14 entries go into C rows; the D loop below takes the rest, so each entry
            // lands in exactly one of the two record types.
            foreach (var tuple in tuples.Where(x => x.Item1.MatterRef.MatterTypeSystemId == 14))
            {
                var ppa = tuple.Item1;
                // A full row is added only when the next entry needs a new one, so the last row,
                // which may be partly filled, is added after the loop.
                if (segmentCounter == 0)
                {
                    if (row_C != null)
                    {
                        rows.Add(row_C.GetRow());
                    }
                    row_C = new Cpa005_C();
                    // The number is set when the row is created. Rows are added in the same order,
                    // so this equals the row's final position: with the header at 1, eight C
                    // entries give C rows 2 and 3, the second holding two segments.
                    row_C.RecordNumber = rows.Count() + 1;
                    row_C.OrganizationId = row_A.OrganizationId;
                    row_C.FileNo = FileNo;
                }

                var segment_C = new Cpa005_C_Segment();

                segment_C.TransactionType = "430";
                segment_C.Amount = ppa.NextAmount;
                // An entry with no next date is given today's date.
                segment_C.DueDate = ppa.NextDate ?? DateTime.Today;
                segment_C.PayerInstitution = ppa.DirectDepositFinancialInstitution;
                segment_C.PayerAccount = ppa.DirectDepositAccountNo;
                segment_C.OrganizationShortName = Ledger.PPAOrganizationShortName;
                segment_C.PayerName = ppa.DirectDepositPayerName;
                segment_C.OrganizationName = Ledger.PPAOrganizationName;
                segment_C.OrganizationID = row_A.OrganizationId;
                segment_C.ReferenceNumber = tuple.Item2; /// Référence interne !!!!
                segment_C.ReturnInstitution = Ledger.PPAReturnInstitution;
                segment_C.ReturnAccount = Ledger.PPAReturnAccount;

                // The trailer sums the exact decimal amounts; the truncation to whole cents
                // happens only when the Z row is formatted.
                row_Z.TotalValueC += ppa.NextAmount;
                row_Z.TotalNumberC += 1;

                row_C.Segments[segmentCounter] = segment_C;

                segmentCounter++;
                // Segments has six slots, so after slot index 5 the counter returns to 0 and the
                // next entry first adds this row to the list.
                if (segmentCounter >= row_C.Segments.Length)
                {
                    segmentCounter = 0;
                }
            }
            // Adds the last C row; unused slots stay null and GetRow writes them as blanks.
            if (row_C != null)
            {
                rows.Add(row_C.GetRow());
            }

            // type D rows
            segmentCounter = 0;
            Cpa005_D row_D = null;
            // Uses the same six-slot packing as the C loop. segmentCounter was reset just above,
            // so D rows never share a row with C segments.
            foreach (var tuple in tuples.Where(x => x.Item1.MatterRef.MatterTypeSystemId != 14))
            {
                var ppa = tuple.Item1;
                if (segmentCounter == 0)
                {
                    if (row_D != null)
                    {
                        rows.Add(row_D.GetRow());
                    }
                    row_D = new Cpa005_D();
                    row_D.RecordNumber = rows.Count() + 1;
                    row_D.OrganizationId = row_A.OrganizationId;
                    row_D.FileNo = FileNo;
                }

                var segment_D = new Cpa005_D_Segment();

                segment_D.TransactionType = "430";
                segment_D.Amount = ppa.NextAmount;
                segment_D.DueDate = ppa.NextDate ?? DateTime.Today;
                segment_D.PayerInstitution = ppa.DirectDepositFinancialInstitution;
                segment_D.PayerAccount = ppa.DirectDepositAccountNo;
                segment_D.OrganizationShortName = Ledger.PPAOrganizationShortName;
                segment_D.PayerName = ppa.DirectDepositPayerName;
                segment_D.OrganizationName = Ledger.PPAOrganizationName;
                segment_D.OrganizationID = row_A.OrganizationId;
                segment_D.ReferenceNumber = tuple.Item2; /// Référence interne !!!!
                segment_D.ReturnInstitution = Ledger.PPAReturnInstitution;
                segment_D.ReturnAccount = Ledger.PPAReturnAccount;

                row_Z.TotalValueD += ppa.NextAmount;
                row_Z.TotalNumberD += 1;

                row_D.Segments[segmentCounter] = segment_D;

                segmentCounter++;
                if (segmentCounter >= row_D.Segments.Length)
                {
                    segmentCounter = 0;
                }
            }
            if (row_D != null)
            {
                rows.Add(row_D.GetRow());
            }


            // The trailer takes the next number after the last added row. With one A, two C and
            // one D row it becomes 5.
            row_Z.RecordNumber = rows.Count() + 1;
            row_Z.OrganizationId = row_A.OrganizationId;
            row_Z.FileNo = FileNo;

            rows.Add(row_Z.GetRow());

            return rows.ToArray();
        }
    }

    /// <summary>
    /// Base for all record types: a common 24-character prefix of type, number, organization and
    /// file number, followed by the helpers that pad each field to its fixed width.
    /// </summary>
    public abstract class Cpa005Row
    {
        /// <summary>
        /// Every layout adds up to this width as long as no field exceeds its size. A is 58
        /// characters of fields plus 1406 filler, C and D are 24 plus six 240-character slots, and
        /// Z is 112 plus 1352 filler.
        /// </summary>
        public const int c_RowSize = 1464;
        
        public string RecordType {get; set;}
        public int RecordNumber {get; set;} // NO with filler 0
        public string OrganizationId {get; set;} // NO with filler 0
        public string FileNo {get; set;} // NO with filler 0

        /// <summary>
        /// Pads a text field on the right with spaces. A longer value throws instead of being cut,
        /// and a null value throws NullReferenceException when its Length is read.
        /// </summary>
        protected string Str(string value, int length) 
        {
            if (value.Length > length)
            {
                throw new Exception(string.Format("La chaine '{0}' excede la taille de {1}", value, length));
            }
            return PadR(value, length, ' ');
        }

        /// <summary>
        /// Pads a numeric field on the left with zeros, e.g. "123" at length 9 becomes "000000123".
        /// Overflow throws as in Str, and the value's characters are not checked.
        /// </summary>
        protected string Numeric(string value, int length) 
        {
            if (value.Length > length)
            {
                throw new Exception(string.Format("Le champs numérique '{0}' excede la taille de {1}", value, length));
            }
            return PadL(value, length, '0');
        }

        /// <summary>
        /// Writes an amount as whole cents, padded on the left with zeros. The int cast drops
        /// fractions of a cent, so 12.345 becomes 1234, written as 0000001234 at length 10. Unlike
        /// Str and Numeric, there is no length check: PadLeft leaves a longer digit string as it
        /// is.
        /// </summary>
        protected string Decimal(decimal value, int length) 
        {
            var cents = (int)(value * 100);
            return PadL(cents.ToString(CultureInfo.InvariantCulture), length, '0');
        }

        /// <summary>
        /// Builds a six-character date: a leading 0, the two-digit year and the day of the year
        /// padded to three digits, so day 36 gives 0yy036.
        /// </summary>
        protected string Date(DateTime value) 
        {
            return "0" + value.ToString("yy") + value.DayOfYear.ToString().PadLeft(3, '0');
        }

        protected string PadL(string value, int length, char padding)
        {
            return value.PadLeft(length, padding);
        }

        protected string PadR(string value, int length, char padding)
        {
            return value.PadRight(length, padding);
        }

        /// <summary>
        /// Zero fills and space fills, both built by padding an empty string to the given length.
        /// </summary>
        protected string Zero(int length)
        {
            return PadL("", length, '0');
        }

        protected string Filler(int length)
        {
            return PadL("", length, ' ');
        }

        public abstract string GetRow();

    }



    /// <summary>
    /// The header record is always numbered 1, so the builder's C and D numbering starts at 2.
    /// </summary>
    public class Cpa005_A : Cpa005Row
    {
        public Cpa005_A()
        {
            RecordType = "A";
            RecordNumber = 1;
        }

        public DateTime CreationDate {get; set;} // Year(2) + Day(3)
        public string DataCenter {get; set;} // A(5)
        public string MoneyCodeId {get; set;} // A

        public override string GetRow()
        {
            var row = new StringBuilder(c_RowSize);

            row.Append(Str(RecordType, 1));
            row.Append(Numeric(RecordNumber.ToString(), 9));
            row.Append(Numeric(OrganizationId, 10));
            row.Append(Numeric(FileNo, 4));
            row.Append(Date(CreationDate));
            row.Append(Str(DataCenter, 5));
            row.Append(Filler(20));
            row.Append(Str(MoneyCodeId, 3));
            // The filler brings the 58 characters of header fields up to c_RowSize.
            row.Append(Filler(1406));

            return row.ToString();
        }
    }


    /// <summary>
    /// Field set for one D slot. It has the same members as Cpa005_C_Segment; the comments give
    /// each field's type letter (N or A) and, for some fields, its width.
    /// </summary>
    public class Cpa005_D_Segment 
    {
        public string TransactionType {get; set;} // N (3)
        public decimal Amount {get; set;} // N with decimals (10, fill 2 zero end)
        public DateTime DueDate {get; set;} // Date (6)
        public string PayerInstitution {get; set;} // N
        public string PayerAccount {get; set;} // N
        public string OrganizationShortName {get; set;} // A
        public string PayerName {get; set;} // A
        public string OrganizationName {get; set;} // A
        public string OrganizationID {get; set;} // N
        public string ReferenceNumber {get; set;} // A
        public string ReturnInstitution {get; set;} // N
        public string ReturnAccount {get; set;} // N        
    }


    public class Cpa005_C_Segment 
    {
        public string TransactionType {get; set;} // N (3)
        public decimal Amount {get; set;} // N with decimals (10, fill 2 zero end)
        public DateTime DueDate {get; set;} // Date (6)
        public string PayerInstitution {get; set;} // N
        public string PayerAccount {get; set;} // N
        public string OrganizationShortName {get; set;} // A
        public string PayerName {get; set;} // A
        public string OrganizationName {get; set;} // A
        public string OrganizationID {get; set;} // N
        public string ReferenceNumber {get; set;} // A
        public string ReturnInstitution {get; set;} // N
        public string ReturnAccount {get; set;} // N        
    }

    /// <summary>
    /// Record for non-type-14 entries, holding up to six segments after the common prefix.
    /// </summary>
    public class Cpa005_D : Cpa005Row
    {
        /// <summary>
        /// The array has a fixed length of 6, and GetRow reads exactly six slots. The builder
        /// relies on Segments.Length to know when a row is full.
        /// </summary>
        public Cpa005_D_Segment[] Segments;

        public Cpa005_D()
        {
            RecordType = "D";
            Segments = new Cpa005_D_Segment[6];
        }

        public override string GetRow()
        {
            var row = new StringBuilder(c_RowSize);

            row.Append(Str(RecordType, 1));
            row.Append(Numeric(RecordNumber.ToString(), 9));
            row.Append(Numeric(OrganizationId, 10));
            row.Append(Numeric(FileNo, 4));

            // Each filled slot is written as 240 characters: the widths from TransactionType
            // through the final Zero(11) add up to 240, matching the blank slot below.
            for(int i = 0; i < 6; i++)
            {
                var segment = Segments[i];

                if (segment != null)
                {
                    row.Append(Numeric(segment.TransactionType, 3));
                    row.Append(Decimal(segment.Amount, 10));
                    row.Append(Date(segment.DueDate));
                    row.Append(Numeric(segment.PayerInstitution, 9));
                    row.Append(Str(segment.PayerAccount, 12));
                    row.Append(Zero(22));
                    row.Append(Zero(3));
                    row.Append(Str(segment.OrganizationShortName, 15));
                    row.Append(Str(segment.PayerName, 30));
                    row.Append(Str(segment.OrganizationName, 30));
                    row.Append(Numeric(segment.OrganizationID, 10));
                    row.Append(Str(segment.ReferenceNumber, 19));
                    row.Append(Numeric(segment.ReturnInstitution, 9));
                    row.Append(Str(segment.ReturnAccount, 12));
                    row.Append(Filler(15));
                    row.Append(Filler(22));
                    row.Append(Filler(2));
                    row.Append(Zero(11));
                }
                else
                {
                    // An empty slot becomes 240 spaces, so a partly filled row keeps the full
                    // width.
                    row.Append(Filler(240));
                }
            }

            return row.ToString();
        }
    }

    /// <summary>
    /// Same layout and six-slot rule as Cpa005_D, differing only in record type "C" and segment
    /// class; the builder fills these with type-14 entries.
    /// </summary>
    public class Cpa005_C : Cpa005Row
    {
        public Cpa005_C_Segment[] Segments;

        public Cpa005_C()
        {
            RecordType = "C";
            Segments = new Cpa005_C_Segment[6];
        }

        public override string GetRow()
        {
           var row = new StringBuilder(c_RowSize);

            row.Append(Str(RecordType, 1));
            row.Append(Numeric(RecordNumber.ToString(), 9));
            row.Append(Numeric(OrganizationId, 10));
            row.Append(Numeric(FileNo, 4));

            for(int i = 0; i < 6; i++)
            {
                var segment = Segments[i];

                if (segment != null)
                {
                    row.Append(Numeric(segment.TransactionType, 3));
                    row.Append(Decimal(segment.Amount, 10));
                    row.Append(Date(segment.DueDate));
                    row.Append(Numeric(segment.PayerInstitution, 9));
                    row.Append(Str(segment.PayerAccount, 12));
                    row.Append(Zero(22));
                    row.Append(Zero(3));
                    row.Append(Str(segment.OrganizationShortName, 15));
                    row.Append(Str(segment.PayerName, 30));
                    row.Append(Str(segment.OrganizationName, 30));
                    row.Append(Numeric(segment.OrganizationID, 10));
                    row.Append(Str(segment.ReferenceNumber, 19));
                    row.Append(Numeric(segment.ReturnInstitution, 9));
                    row.Append(Str(segment.ReturnAccount, 12));
                    row.Append(Filler(15));
                    row.Append(Filler(22));
                    row.Append(Filler(2));
                    row.Append(Zero(11));
                }
                else
                {
                    row.Append(Filler(240));
                }
            }

            return row.ToString();
        }
    }

    /// <summary>
    /// The trailer has no record number by default; the builder assigns the number after all other
    /// rows have been added.
    /// </summary>
    public class Cpa005_Z : Cpa005Row
    {
        public Cpa005_Z()
        {
            RecordType = "Z";
        }

        /// <summary>
        /// The builder adds to these totals one entry at a time. The two 14-wide and two 8-wide
        /// zero blocks after them stay zero.
        /// </summary>
        public decimal TotalValueD {get; set;} // N
        public int TotalNumberD {get; set;} // N
        public decimal TotalValueC {get; set;} // N
        public int TotalNumberC {get; set;} // N

        public override string GetRow()
        {
            var row = new StringBuilder(c_RowSize);

            row.Append(Str(RecordType, 1));
            row.Append(Numeric(RecordNumber.ToString(), 9));
            row.Append(Numeric(OrganizationId, 10));
            row.Append(Numeric(FileNo, 4));
            // Totals go through the same cent truncation as single amounts, so the sum of the
            // segment amounts written can differ from this total when amounts have fractions of a
            // cent.
            row.Append(Decimal(TotalValueD, 14));
            row.Append(Numeric(TotalNumberD.ToString(CultureInfo.InvariantCulture), 8));
            row.Append(Decimal(TotalValueC, 14));
            row.Append(Numeric(TotalNumberC.ToString(CultureInfo.InvariantCulture), 8));
            row.Append(Zero(14));
            row.Append(Zero(8));
            row.Append(Zero(14));
            row.Append(Zero(8));
            row.Append(Filler(1352)); // Filtler

            return row.ToString();
        }
    }

    /// <summary>
    /// Report and draft helpers all built on the same criteria builder, so a search gives the same
    /// matches whether it is loaded, counted, listed as ids or used to sync filters.
    /// </summary>
    public static class BTInvoiceDraft
    {
        /// <summary>
        /// If attributes are given, only those columns are queried; otherwise the full report is
        /// loaded. Both calls take offset before limit. Any status other than Success returns null
        /// rather than a partly filled report.
        /// </summary>
        public static InvoiceDraftReport GetInvoiceDraftReport(
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null, 
            ICriteria additionalCriteria = null,
            Enum[] attributes = null,
            int limit = 0,
            int offset = 0)
        {
            var report = new InvoiceDraftReport(context);
            var publicationServerCriteria = BuildInvoiceDraftReportCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            // The criteria may be null when no words, filters or extra criteria apply, and the
            // report calls receive it as is.
            Status status = Status.Success;
            if (attributes != null) { 
                status = report.Query(attributes, publicationServerCriteria, offset, limit);
            }
            else { 
                status = report.Load(publicationServerCriteria, offset, limit);
            }

            if (status != Status.Success)
            {
                report = null;
            }

            return report;
        }

        /// <summary>
        /// Uses the same criteria and sort as the full report, but returns only the values of
        /// idAttribute for the given entity and alias.
        /// </summary>
        public static List<int> GetInvoiceDraftReportIds(
            Context context, 
            Enum entity,
            Enum idAttribute,
            string alias = null,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null)
        {
            var report = new InvoiceDraftReport(context);
            var publicationServerCriteria = BuildInvoiceDraftReportCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;
        
            return report.GetIds(entity, idAttribute, alias, publicationServerCriteria);
        }

        /// <summary>
        /// Counts with the same criteria as the report; no sort is set because it is not needed for
        /// a count.
        /// </summary>
        public static long GetInvoiceDraftReportCount(
            Context context,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCritria = null)
        {
            var report = new InvoiceDraftReport(context);
            var publicationServerCriteria = BuildInvoiceDraftReportCriteria(context, searchWords, filters, additionalCritria);
        
            return report.QueryCount(publicationServerCriteria);
        }

        /// <summary>
        /// Combines the inputs with AND. Each non-blank word becomes an OR group of Like tests on
        /// matter number, matter description and client name, so with the words alpha and beta a
        /// row must match alpha in one of those fields and beta in one of them.
        /// </summary>
        public static Criteria BuildInvoiceDraftReportCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            var criteria = new Criteria();
            // Blank or whitespace-only words are skipped; if every word is blank, no search group
            // is added.
            if (searchWords != null && searchWords.Any(x => !string.IsNullOrWhiteSpace(x)))
            {
                foreach(var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var wordCriteria = new Criteria();
                    wordCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    wordCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                    // Client name
                    wordCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, word, Criterion.Operators.Like, "client_actor"), Criteria.LogicalOperartors.Or);

                    // Grouping the three tests before joining with AND keeps each word's
                    // alternatives together, instead of letting one OR test satisfy the whole
                    // tree.
                    criteria.Add(wordCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty tree is returned as null, so callers get null rather than an empty Criteria
            // when nothing narrows the search.
            return criteria.IsEmpty ? null : criteria;
        }

        /// <summary>
        /// Does nothing unless the read permission check on PublishedFile passes for this context.
        /// The data-access report is built from the context's storage and two-letter language code.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(PublishedFile), BTFeaturePermission.Actions.Read, context))
            {
                var report = new OBVATO.Core.DataAccess.DAInvoiceDraftReport(context.Storage, context.Culture.TwoLetterISOLanguageName);
                // With the default syncWithSearchWordsOnly true, the filters are left out of the
                // criteria, so only the search words and extra criteria narrow the data the
                // filters are synced against.
                var criteria = BuildInvoiceDraftReportCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(report, criteria, filters, context);
            }
        }

        /// <summary>
        /// Deletes the draft only when a draft for the matter loads successfully; any other load
        /// status does nothing.
        /// </summary>
        public static void ClearDraft(Context context, int matterId)
        {
            var draft = new InvoiceDraft(context);
            var criteria = new Criteria();

            criteria.Add(new Criterion(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            if (draft.Load(criteria) == Status.Success)
            {
                draft.Delete();
            }
        }

        /// <summary>
        /// Returns the stored draft for the matter if one loads. Otherwise it returns a new draft
        /// object with this method calling no save on it. statusId applies only to that new draft;
        /// an existing draft keeps its own status.
        /// </summary>
        public static InvoiceDraft GetInvoiceDraft(Context context, int matterId, int? statusId = null )
        {
            var draft = new InvoiceDraft(context);
            var criteria = new Criteria();

            criteria.Add(new Criterion(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            // A fresh instance replaces the one whose load failed, so only the status and matter
            // set below are assigned on it here.
            if (draft.Load(criteria) != Status.Success)
            {
                draft = new InvoiceDraft(context);

                // With no status given, the Draft item of the invoice-draft status classification
                // is used. If the definition or item is not found, the status stays null.
                if (!statusId.HasValue)
                {
                    var definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.InvoiceDraftStatus);
                    if (definition != null)
                    {
                        var item = BTClassification.GetClassificationItem(definition, (int)OBVATO.Core.BusinessTools.Ledger.InvoiceDraftStatuses.Draft);
                        if (item != null)
                        {
                            statusId = item.Id;
                        }
                    }
                }

                draft.StatusId = statusId;
                draft.MatterId = matterId;
            }

            return draft;
        }
    }
}
