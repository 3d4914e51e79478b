/*
 * Pages document content entries from api/templates/list into a virtualized collection, working on
 * the base ListForm directly with no typed form property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.DataContracts;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class VirtualizedWebIndexedDocContentCollection : VirtualizedDatacontractCollection<IndexedDocContentViewModel>
    {
        public VirtualizedWebIndexedDocContentCollection(AlvoBexClient api, DocContentListForm listForm)
            : base(api, listForm)
        {
        }

        public override long GetRealCount()
        {
            return ATList.GetListCount(API, "api/templates/list", ListForm, true);
        }

        /// <summary>
        /// Offset, Limit and sort are written onto the shared form before both calls; startIndex 0
        /// and count 100 give Offset 0 and Limit 100.
        /// </summary>
        protected override IList<IndexedDocContentViewModel> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            ListForm.Offset = startIndex;
            ListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);
            overallCount = (int)ATList.GetListCount(API, "api/templates/list", ListForm, false);
            return ATList.GetList<IndexedDocContentViewModel>(API, "api/templates/list", ListForm, false);

        }

        /// <summary>
        /// Each Data.* path maps to a server field of the same name.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Name", "Name");
            m_AttributesMapping.Add("Data.LicenceCode", "LicenceCode");
            m_AttributesMapping.Add("Data.Description", "Description");
            m_AttributesMapping.Add("Data.ElemType", "ElemType");
        }
    }
}
