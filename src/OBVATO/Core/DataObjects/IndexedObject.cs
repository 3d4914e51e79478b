using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a business object of type T, stored under the same id. SyncFrom
    /// copies the searchable values of the object; the searched texts are gathered with
    /// AddToSearchParts and written by FinalizeSearchParts: SearchParts keeps them as given,
    /// SearchString joins them with '^', without diacritics and in lower case. The first
    /// numberOfPredeterminedColumns parts always hold their place, even empty.
    /// </summary>
    public abstract class IndexedObject<T> : BusinessObject where T : BusinessObject
    {
        private const string c_SearchStringSeparator = "^";
        private readonly int m_numberOfPredeterminedColumns;
        private readonly List<string> m_searchParts = new List<string>();

        protected IndexedObject(int internalId, int numberOfPredeterminedColumns, Context context = null)
            : base(internalId, context)
        {
            m_numberOfPredeterminedColumns = numberOfPredeterminedColumns;
        }

        protected IndexedObject(JCAttributeCollection attributes, int numberOfPredeterminedColumns, Context context = null)
            : base(attributes, context)
        {
            m_numberOfPredeterminedColumns = numberOfPredeterminedColumns;
        }

        /// <summary>
        /// Brings the entry in line with the object (removes it when the object is deleted).
        /// </summary>
        public abstract void SyncFrom(T businessObject);

        /// <summary>
        /// The creator of the indexed type.
        /// </summary>
        protected abstract IBusinessObjectCreator<T> InstanceCreator { get; }

        /// <summary>
        /// Adds a searched text; a predetermined part is added even when empty, to keep its
        /// position, the others only when they hold text.
        /// </summary>
        protected void AddToSearchParts(string value, bool isPredetermined = false)
        {
            if (isPredetermined || !string.IsNullOrWhiteSpace(value))
                m_searchParts.Add(value ?? string.Empty);
        }

        /// <summary>
        /// Writes the gathered texts into SearchParts and SearchString and starts a new gathering.
        /// </summary>
        protected void FinalizeSearchParts()
        {
            while (m_searchParts.Count < m_numberOfPredeterminedColumns)
                m_searchParts.Add(string.Empty);

            SearchParts = m_searchParts.ToArray();
            SetAttribute(StandardIndexedAttributes.SearchString,
                string.Join(c_SearchStringSeparator, m_searchParts.Select(x => x.RemoveDiatrics().ToLowerInvariant())), nameof(SearchString));
            m_searchParts.Clear();
        }

        /// <summary>
        /// The object of the entry, read by its id (null when it cannot be read).
        /// </summary>
        public T GetBusinessObject()
        {
            return InstanceCreator.Create(Id, Context);
        }

        public string[] SearchParts
        {
            get { return Attributes[StandardIndexedAttributes.SearchParts] as string[]; }
            set { SetAttribute(StandardIndexedAttributes.SearchParts, value, nameof(SearchParts)); }
        }

        public string SearchString
        {
            get { return Attributes[StandardIndexedAttributes.SearchString] as string; }
        }
    }
}
