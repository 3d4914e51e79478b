/*
 * Pages EntityViewModel rows from api/entities/list for a virtualized list. LoadRange stores the
 * requested window and sort in the shared ListForm. It then fetches the total count and the page
 * with that same form, in that order, so both see the new Offset and Limit. GetRealCount makes the
 * count call with its final flag true, where LoadRange passes false. Only Key and Name get
 * attribute mappings, each under a Data. prefix.
 */
using OBVATO.AuthenticationApi.Client;
using OBVATO.WebApi.Client;
using System.Collections.Generic;

namespace OBVATO.AuthenticationApi.Client
{
    public class VirtualizedWebEntityCollection : VirtualizedDatacontractCollection<EntityViewModel>
    {
        public VirtualizedWebEntityCollection(AuthenticatioAPIClient api, ListForm listForm) : base(api, listForm)
        {
        }

        public override long GetRealCount()
        {
            return ATList.GetListCount(API, "api/entities/list", ListForm, true);
        }

        protected override IList<EntityViewModel> LoadRange(int startIndex, int count, System.ComponentModel.SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            ListForm.Offset = startIndex;
            ListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);

            overallCount = (int)ATList.GetListCount(API, "api/entities/list", ListForm, false);

            return ATList.GetList<EntityViewModel>(API, "api/entities/list", ListForm, false);
        }

        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Key", "Key");
            m_AttributesMapping.Add("Data.Name", "Name");

        }
    }
}
