/*
 * Pages Excel template entries from api/excel-template/list into a virtualized collection, using
 * the base ListForm for paging and sort before each count and list request.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JC;
using OBVATO.DataContracts;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class VirtualizedWebIndexedExcelTemplateCollection : VirtualizedDatacontractCollection<IndexedExcelTemplateViewModel>
    {
        public VirtualizedWebIndexedExcelTemplateCollection(AlvoBexClient api, ExcelTemplateListForm listForm)
            : base(api, listForm)
        {
        }

        /// <summary>
        /// Holds the same path as LoadRange; both must change together if the endpoint moves.
        /// </summary>
        public override long GetRealCount()
        {
            const string path = "api/excel-template/list";
            return ATList.GetListCount(API, path, ListForm, true);
        }

        /// <summary>
        /// Each page load issues a count request with false and a list request; only GetRealCount
        /// passes true to the count.
        /// </summary>
        protected override IList<IndexedExcelTemplateViewModel> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            ListForm.Offset = startIndex;
            ListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);
            
            const string path = "api/excel-template/list";
            overallCount = (int)ATList.GetListCount(API, path, ListForm, false);
            return ATList.GetList<IndexedExcelTemplateViewModel>(API, path, ListForm, false);
        }

        /// <summary>
        /// The four mapped paths keep their names on the server side.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Name", "Name");
            m_AttributesMapping.Add("Data.Description", "Description");
            m_AttributesMapping.Add("Data.FilePath", "FilePath");
            m_AttributesMapping.Add("Data.DataType", "DataType");
        }
    }
}
