/*
 * Base for lazily loaded lists tied to the web API client. Subclasses supply LoadRange and
 * GetRealCount, and fill a map from list property names to attribute names. SetSortDescriptor uses
 * that map to copy a sort request into the ListForm given at construction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Utilities;

namespace OBVATO.WebApi.Client
{
    public abstract class VirtualizedDatacontractCollection<T>: VirtualList<T>
        where T : class
    {
        #region Fields
        private WebAPIClient m_Api;
        private ListForm m_ListForm;
        /// <summary>
        /// Keyed by the PropertyName found in sort descriptions; the values are written to
        /// ListForm.SortingField.
        /// </summary>
        protected Dictionary<string, string> m_AttributesMapping = new Dictionary<string, string>();
        #endregion

        #region Contructors
        public VirtualizedDatacontractCollection(WebAPIClient api, ListForm listForm)
        {
            this.m_Api = api;
            this.m_ListForm = listForm;

            // Virtual call from the constructor: the subclass override runs before the subclass
            // constructor body, so it can rely only on fields that are already initialized.
            this.FillAttributeMapping();
        }
        #endregion

        #region Properties
        public WebAPIClient API
        {
            get { return this.m_Api; }
        }

        public ListForm ListForm
        {
            get { return m_ListForm; }
        } 
        #endregion

        #region VirtualList override methods
        protected override bool CanSort()
        {
            return true;
        }
        #endregion

        #region Abstract methods
        public abstract long GetRealCount();
        protected abstract void FillAttributeMapping();
        protected abstract override IList<T> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount);
        #endregion

        #region Protected methods
        protected void SetSortDescriptor(SortDescriptionCollection sortDescriptions)
        {
            if (sortDescriptions != null && this.ListForm != null)
            {
                foreach (SortDescription s in sortDescriptions)
                {
                    string attributeName;
                    // Unmapped properties are ignored; with several mapped descriptions, each
                    // overwrites the previous one, so only the last mapped description is kept.
                    if (m_AttributesMapping.TryGetValue(s.PropertyName, out attributeName))
                    {
                        this.ListForm.SortingField = attributeName;
                        // Ascending maps to 1 and descending to 2.
                        this.ListForm.SortingOrder = s.Direction == ListSortDirection.Ascending
                            ? 1 : 2;
                    }
                }
            }
        } 
        #endregion
    }
}
