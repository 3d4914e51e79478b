using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A paged list of report rows or indexed objects for the list views: each page is read by
    /// LoadRange with the search words, the filters and the preset criteria; the view's sort
    /// descriptions are turned into a SortDescriptor through the attribute mapping that the
    /// subclass fills (binding path to entity and attribute).
    /// </summary>
    public abstract class VirtualizedObjectCollection<T> : VirtualList<T> where T : class
    {
        protected Dictionary<string, Tuple<Enum, Enum>> m_AttributesMapping = new Dictionary<string, Tuple<Enum, Enum>>();
        protected ICriteria m_PresetCriteria;

        protected VirtualizedObjectCollection(Context context, ICriteria presetCriteria = null)
        {
            Context = context ?? Contexts.Instance.CurrentContext;
            m_PresetCriteria = presetCriteria;
            FillAttributeMapping();
        }

        #region Overridables

        /// <summary>
        /// The ids of all the rows, in the list's order.
        /// </summary>
        public abstract List<int> GetIds(Enum idAttribute = null);

        /// <summary>
        /// The number of rows matching the criteria (the preset criteria when null).
        /// </summary>
        public abstract long GetRealCount(ICriteria criteria = null);

        /// <summary>
        /// The sort used when the view sorts on no mapped column.
        /// </summary>
        protected abstract void SetDefaultSortDescriptor(SortDescriptor sortDescriptor);

        /// <summary>
        /// Fills m_AttributesMapping: binding path ("Data.Name") to entity and attribute.
        /// </summary>
        protected abstract void FillAttributeMapping();

        protected override bool CanSort()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Reads the first page again.
        /// </summary>
        public void Load()
        {
            Load(0);
        }

        /// <summary>
        /// The sort of the mapped sort descriptions, in their order; with none mapped and
        /// useDefault, the subclass's default sort.
        /// </summary>
        protected SortDescriptor GetSortDescriptor(SortDescriptionCollection sortDescriptions, bool useDefault)
        {
            SortDescriptor sortDescriptor = new SortDescriptor();
            if (sortDescriptions != null)
            {
                foreach (SortDescription sortDescription in sortDescriptions)
                {
                    Tuple<Enum, Enum> mapping;
                    if (sortDescription.PropertyName != null && m_AttributesMapping.TryGetValue(sortDescription.PropertyName, out mapping))
                    {
                        sortDescriptor.Add(mapping.Item1, mapping.Item2,
                            sortDescription.Direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending);
                    }
                }
            }

            if (sortDescriptor.Count == 0 && useDefault)
                SetDefaultSortDescriptor(sortDescriptor);

            return sortDescriptor;
        }

        public Context Context { get; private set; }

        /// <summary>
        /// The criteria every read of the list adds to its filters (set before a reload).
        /// </summary>
        public ICriteria PresetCriteria
        {
            get { return m_PresetCriteria; }
            set { m_PresetCriteria = value; }
        }

        /// <summary>
        /// The words searched for; null searches nothing.
        /// </summary>
        public string[] SearchString { get; set; }

        public FilterCollection Filters { get; set; }
    }
}
