using System;
using System.Collections;
using System.Collections.Generic;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Goes through all the objects that match the criteria, one page of pageSize objects at a
    /// time (a new collection from the factory for each page, in the order of the sort
    /// descriptor), so a long list is never held whole. With readFromStart each page is read from
    /// the first row: for loops whose handled objects leave the criteria. With loadFlat a
    /// hierarchical collection is read flat. The progress, when given, counts the objects.
    /// </summary>
    public class BusinessCollectionPaging<T> where T : BusinessObject
    {
        private readonly Func<BusinessObjectCollection<T>> m_factory;
        private readonly SortDescriptor m_sortDescriptor;
        private readonly ICriteria m_criteria;
        private readonly bool m_readFromStart;
        private readonly uint m_pageSize;
        private readonly bool m_loadFlat;
        private readonly IJCProgress m_progress;

        public BusinessCollectionPaging(Func<BusinessObjectCollection<T>> factory, SortDescriptor sortDescriptor, ICriteria criteria = null,
            bool readFromStart = false, uint pageSize = 1000, bool loadFlat = false, IJCProgress progress = null)
        {
            m_factory = factory;
            m_sortDescriptor = sortDescriptor;
            m_criteria = criteria;
            m_readFromStart = readFromStart;
            m_pageSize = pageSize == 0 ? 1000 : pageSize;
            m_loadFlat = loadFlat;
            m_progress = progress;
        }

        /// <summary>
        /// The objects, page after page (also usable itself in a foreach).
        /// </summary>
        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        private IEnumerable<T> Read()
        {
            long count = m_factory().QueryCount(m_criteria);
            if (m_progress != null)
            {
                m_progress.Maximum = count;
                m_progress.Value = 0;
            }

            uint offset = 0;
            while (offset < count)
            {
                BusinessObjectCollection<T> page = m_factory();
                if (m_sortDescriptor != null)
                    page.SortDescriptor = m_sortDescriptor;
                // Only the hierarchical collections have LoadFlat.
                var loadFlat = page.GetType().GetProperty("LoadFlat");
                if (loadFlat != null && loadFlat.CanWrite)
                    loadFlat.SetValue(page, m_loadFlat);

                if (page.Load(m_criteria, m_readFromStart ? 0 : offset, m_pageSize) != Status.Success || page.Count == 0)
                    yield break;

                foreach (T item in new List<T>(page))
                {
                    yield return item;
                    if (m_progress != null)
                        m_progress.Value++;
                }

                offset += m_pageSize;
            }
        }

        /// <summary>
        /// Enumerates the objects; it is its own enumerable, for "foreach (x in paging.GetEnumerator())".
        /// </summary>
        public class Enumerator : IEnumerator<T>, IEnumerable<T>
        {
            private readonly BusinessCollectionPaging<T> m_paging;
            private IEnumerator<T> m_inner;

            internal Enumerator(BusinessCollectionPaging<T> paging)
            {
                m_paging = paging;
            }

            public T Current
            {
                get { return m_inner != null ? m_inner.Current : null; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                if (m_inner == null)
                    m_inner = m_paging.Read().GetEnumerator();
                return m_inner.MoveNext();
            }

            public void Reset()
            {
                m_inner?.Dispose();
                m_inner = null;
            }

            public void Dispose()
            {
                m_inner?.Dispose();
            }

            public IEnumerator<T> GetEnumerator()
            {
                return this;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this;
            }
        }
    }
}
