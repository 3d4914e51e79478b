/*
 * Builds a flat report-side copy of a subledger transaction: it copies the id, number, date, type
 * description, reference, description and cancel flag, and turns the pricing mode into a localized
 * label when one is set. An instance comes either from a loaded transaction or from an id that the
 * creator singleton first turns into a transaction. Both static factories hand construction to the
 * shared cache as a lambda, under a key built from this type, the id and the context.
 */
using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using DataObjects = OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    /// <summary>
    /// POCO object based on core/subledger/transaction, but without reference to the subledger object. used in reports
    /// </summary>
    public class RpARJournalTransaction
    {
        public RpARJournalTransaction(DataObjects.SubLedgerTransaction trans)
        {
            Id = trans.Id;
            TransNumber = trans.Number;
            // A transaction with no date gets DateTime.MinValue here.
            TransDate = trans.TransDate.GetValueOrDefault();
            // TransType stores the enum's description text, not the enum value.
            TransType = trans.TransType.GetEnumDescription();
            Reference = trans.Reference;
            Description = trans.Description;
            IsCanceled = trans.IsCanceled;
            
            PriceMode = trans.PricingModeSystemId;
            // PriceModeString stays null when there is no pricing mode, and also when the label
            // lookup returns null.
            if (PriceMode != null)
            {
                // The null check above means "?? default" never applies here; the mode's own value
                // is what gets looked up.
                var priceModeText = Singleton<DataObjects.LocalizableStringManager>.Instance.GetLocalizableString("matter_pricing_mode", PriceMode ?? default, trans.Context, true);
                if (priceModeText != null)
                {
                    PriceModeString = priceModeText.ToString();
                }
            }
        }

        #region Variables
        public int Id { get; set; }

        public string TransNumber { get; set; }

        public DateTime TransDate { get; set; }

        public string TransType { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }

        public bool IsCanceled { get; set; }

        public int? PriceMode { get; set; }

        public string PriceModeString { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The transaction is loaded by id first, and then the constructor above copies its fields.
        /// </summary>
        public RpARJournalTransaction(int id, DataObjects.Context context) : this(Singleton<DataObjects.SubLedgerTransactionCreator>.Instance.Create(id, context))
        {

        }
        #endregion

        public static RpARJournalTransaction CreateWithCache(DataObjects.SubLedgerTransaction trans)
        {
            // The key is computed with typeof(RpARJournalTransaction), as in the id-based overload,
            // so the two overloads share cache entries for the same id.
            var key = Singleton<DataObjects.JCCache>.Instance.ComputeKey(typeof(RpARJournalTransaction), trans.Id.ToString(), trans.Context);
            var subcat = Singleton<DataObjects.JCCache>.Instance.AddOrGetExisting(key, 5, () => new RpARJournalTransaction(trans));
            return subcat;
        }

        public static RpARJournalTransaction CreateWithCache(int id, DataObjects.Context context)
        {
            var key = Singleton<DataObjects.JCCache>.Instance.ComputeKey(typeof(RpARJournalTransaction), id.ToString(), context);
            // The transaction is loaded by id inside the lambda, so it is loaded only when the
            // cache runs it.
            var subcat = Singleton<DataObjects.JCCache>.Instance.AddOrGetExisting(key, 5, () => new RpARJournalTransaction(id, context));
            return subcat;
        }
    }
}
