/*
 * Pages indexed matters from api/9.0/matters into a virtualized collection, setting offset, limit
 * and sort on the matter list form before each count and list request.
 */
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.DataContracts;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class VirtualizedWebIndexedMatterCollection : VirtualizedDatacontractCollection<IndexedMatterViewModel>
    {
        public VirtualizedWebIndexedMatterCollection(AlvoBexClient api, MatterListForm listForm)
            : base(api, listForm)
        {
        }

        /// <summary>
        /// Cast view of the base ListForm; null if the base holds a form of another type.
        /// </summary>
        public MatterListForm MatterListForm => ListForm as MatterListForm;

        public override long GetRealCount()
        {
            const string path = "api/9.0/matters";
            return ATList.GetListCount(API, path, MatterListForm, true);
        }

        /// <summary>
        /// Each page costs two requests; the count uses false where GetRealCount uses true, and
        /// both use the same path.
        /// </summary>
        protected override IList<IndexedMatterViewModel> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            MatterListForm.Offset = startIndex;
            MatterListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);

            const string path = "api/9.0/matters";
            overallCount = (int)ATList.GetListCount(API, path, MatterListForm, false);
            return ATList.GetList<IndexedMatterViewModel>(API, path, MatterListForm, false);
        }

        /// <summary>
        /// Three paths, each mapped to a server field of the same name.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Number", "Number");
            m_AttributesMapping.Add("Data.ClientName", "ClientName");
            m_AttributesMapping.Add("Data.Description", "Description");
        }
    }
}
