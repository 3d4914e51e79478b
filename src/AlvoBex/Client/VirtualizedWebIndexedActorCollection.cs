/*
 * Pages indexed actors from the api/actors list into a virtualized collection, pushing the
 * requested offset, limit and sort into the actor list form before asking ATList for the total and
 * the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.DataContracts;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class VirtualizedWebIndexedActorCollection : VirtualizedDatacontractCollection<IndexedActorViewModel>
    {
        public VirtualizedWebIndexedActorCollection(AlvoBexClient api, ActorListForm listForm)
            : base(api, listForm)
        {
        }

        public ActorListForm ActorListForm => ListForm as ActorListForm;

        public override long GetRealCount()
        {
            const string path = "api/actors";
            return ATList.GetListCount(API, path, ActorListForm, true);
        }

        /// <summary>
        /// GetRealCount passes true to the count call where page loads pass false; each page costs
        /// a count request and a list request.
        /// </summary>
        protected override IList<IndexedActorViewModel> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            ActorListForm.Offset = startIndex;
            ActorListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);

            const string path = "api/actors";
            overallCount = (int)ATList.GetListCount(API, path, ActorListForm, false);
            return ATList.GetList<IndexedActorViewModel>(API, path, ActorListForm, false);
        }

        /// <summary>
        /// DisplayName maps to the server field Name; the other paths keep their names.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Type", "Type");
            m_AttributesMapping.Add("Data.DisplayName", "Name");
            m_AttributesMapping.Add("Data.Address", "Address");
            m_AttributesMapping.Add("Data.City", "City");
            m_AttributesMapping.Add("Data.OtherResult", "OtherResult");
        }
    }
}
