using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the objects of type T. With search words, only the entries
    /// whose search string holds each word (without diacritics, in any letter case) are read.
    /// </summary>
    public abstract class IndexedObjectCollection<T> : BusinessObjectCollection<IndexedObject<T>> where T : BusinessObject
    {
        protected IndexedObjectCollection(Context context = null, string[] searchWords = null)
            : base(context)
        {
            SearchWords = searchWords;
        }

        /// <summary>
        /// The words that every entry read must hold.
        /// </summary>
        public string[] SearchWords { get; set; }

        /// <summary>
        /// An entry read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(IndexedObject<T> instance)
        {
        }

        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (SearchWords == null)
                return;

            foreach (string word in SearchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += ColumnName(StandardIndexedAttributes.SearchString) + " LIKE "
                    + queryBuilder.FormatParam("%" + word.Trim().RemoveDiatrics().ToLowerInvariant() + "%");
            }
        }
    }
}
