/*
 * Keeps the search index entry of a share category in line with the category. SyncFrom copies the
 * category's fields, its period and its classifications into the entry, adds the searched texts
 * and saves. A deleted category instead removes an entry that was saved. Each property is a typed
 * view of one value in the shared Attributes, so SyncFrom, query results and callers share one
 * store.
 */
using System;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a share category (table indexed_data.sharecategory, same id): its
    /// corporation, name, series, description, voting and dividend rights, shares issued, value per
    /// share, lifetime and classifications, which the share category lists and filters read. The
    /// searched texts are the name and the description. (The enums of the entry stand in
    /// IndexedShareCategory.cs.)
    /// </summary>
    public class IndexedShareCategory : IndexedObject<ShareCategory>
    {
        /// <summary>
        /// Handed to every base constructor, as in the other index entries.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 2;

        /// <summary>
        /// Id 0 gives an empty entry for SyncFrom to fill.
        /// </summary>
        public IndexedShareCategory(Context context = null)
            : this(0, context)
        {
        }

        public IndexedShareCategory(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedShareCategory(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedShareCategory(Context.Storage);
        }

        protected override IBusinessObjectCreator<ShareCategory> InstanceCreator
        {
            get { return Singleton<ShareCategoryCreator>.Instance; }
        }

        public override string ToString()
        {
            // A missing name gives an empty text, never null.
            return Name ?? string.Empty;
        }

        /// <summary>
        /// Brings the entry in line with the share category and saves it; a deleted category
        /// removes its entry.
        /// </summary>
        public override void SyncFrom(ShareCategory category)
        {
            if (category.IsDeleted)
            {
                // Id 0 means the category was never stored and IsNew means the entry was never
                // saved; either way there is no row to delete, and nothing is written for a
                // deleted category.
                if (category.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            // The entry takes the category's id as its own key.
            Id = category.Id;
            CorporationId = category.CorporationId;
            Name = category.Name;
            Series = category.Series;
            Description = category.Description;
            // CanVote and DividendRight are stored as Voting and Dividends; the voting filter
            // reads Voting.
            Voting = category.CanVote;
            Dividends = category.DividendRight;
            SharesIssued = category.SharesIssued;
            // The aggregated consideration per share when the totals were read, else the category's own value.
            ValuePerShare = category.Aggregate != null ? category.Aggregate.SumAmountPerAction : category.ValuePerShare;
            // Start and End bound the category's period; the date filter reads both.
            Start = category.Start;
            End = category.End;
            // Both id arrays come from the category's own classifications.
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(category.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(category.Classifications);

            // The texts are finalized after the last one is added and before Save.
            AddToSearchParts(Name, true);
            AddToSearchParts(Description, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public int CorporationId
        {
            get { return Attributes[IndexedShareCategoryAttributes.CorporationId].CastTo<int>(); }
            set { SetAttribute(IndexedShareCategoryAttributes.CorporationId, value); }
        }

        public string Name
        {
            get { return Attributes[IndexedShareCategoryAttributes.Name] as string; }
            set { SetAttribute(IndexedShareCategoryAttributes.Name, value); }
        }

        public string Series
        {
            get { return Attributes[IndexedShareCategoryAttributes.Series] as string; }
            set { SetAttribute(IndexedShareCategoryAttributes.Series, value); }
        }

        public string Description
        {
            get { return Attributes[IndexedShareCategoryAttributes.Description] as string; }
            set { SetAttribute(IndexedShareCategoryAttributes.Description, value); }
        }

        public bool Voting
        {
            get { return Attributes[IndexedShareCategoryAttributes.Voting].CastTo<bool>(); }
            set { SetAttribute(IndexedShareCategoryAttributes.Voting, value); }
        }

        public bool Dividends
        {
            get { return Attributes[IndexedShareCategoryAttributes.Dividends].CastTo<bool>(); }
            set { SetAttribute(IndexedShareCategoryAttributes.Dividends, value); }
        }

        public decimal SharesIssued
        {
            get { return Attributes[IndexedShareCategoryAttributes.SharesIssued].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareCategoryAttributes.SharesIssued, value); }
        }

        /// <summary>
        /// Nullable, so a category without value per share can be told apart from one worth 0.
        /// </summary>
        public decimal? ValuePerShare
        {
            get { return Attributes[IndexedShareCategoryAttributes.ValuePerShare].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedShareCategoryAttributes.ValuePerShare, value); }
        }

        /// <summary>
        /// Null when the category's period has no start.
        /// </summary>
        public DateTime? Start
        {
            get { return Attributes[IndexedShareCategoryAttributes.Start].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedShareCategoryAttributes.Start, value); }
        }

        /// <summary>
        /// Null when it has no end.
        /// </summary>
        public DateTime? End
        {
            get { return Attributes[IndexedShareCategoryAttributes.End].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedShareCategoryAttributes.End, value); }
        }

        public int[] ClassificationDefIds
        {
            // The as cast gives null when the value is absent or not an int array.
            get { return Attributes[IndexedShareCategoryAttributes.ClassificationDefIds] as int[]; }
            set { SetAttribute(IndexedShareCategoryAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedShareCategoryAttributes.ClassificationItemIds] as int[]; }
            set { SetAttribute(IndexedShareCategoryAttributes.ClassificationItemIds, value); }
        }

        #endregion
    }
}
