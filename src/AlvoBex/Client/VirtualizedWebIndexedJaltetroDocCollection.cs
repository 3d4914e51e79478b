/*
 * Requests go to api/documents/indexed: GetRealCount asks only for the total, while each page load
 * first writes offset, limit and sort into the typed document list form and then fetches the total
 * and the rows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.DataContracts;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    /// <summary>
    /// Pages indexed documents from the server into a virtualized list. JaltetroDocListForm is null
    /// unless the form is a JaltetroDocListForm.
    /// </summary>
    public class VirtualizedWebIndexedJaltetroDocCollection : VirtualizedDatacontractCollection<IndexedJaltetroDocViewModel>
    {
        public VirtualizedWebIndexedJaltetroDocCollection(AlvoBexClient api, JaltetroDocListForm listForm)
            : base(api, listForm)
        {
        }

        public JaltetroDocListForm JaltetroDocListForm => ListForm as JaltetroDocListForm;

        public override long GetRealCount()
        {
            return ATList.GetListCount(API, "api/documents/indexed", JaltetroDocListForm, true);
        }

        /// <summary>
        /// For startIndex 300 and count 100 the form carries Offset 300 and Limit 100, and the
        /// total is narrowed from long to int for overallCount.
        /// </summary>
        protected override IList<IndexedJaltetroDocViewModel> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            JaltetroDocListForm.Offset = startIndex;
            JaltetroDocListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);

            overallCount = (int)ATList.GetListCount(API, "api/documents/indexed", JaltetroDocListForm, false);
            return ATList.GetList<IndexedJaltetroDocViewModel>(API, "api/documents/indexed", JaltetroDocListForm, false);

        }

        /// <summary>
        /// Two paths map to differently named server fields: ModifiedDate to FileDate and
        /// ReferenceDate to UserDefinedDate.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Name", "Name");
            m_AttributesMapping.Add("Data.Size", "Size");
            m_AttributesMapping.Add("Data.ModifiedDate", "FileDate");
            m_AttributesMapping.Add("Data.ReferenceDate", "UserDefinedDate");
        }
    }
}
