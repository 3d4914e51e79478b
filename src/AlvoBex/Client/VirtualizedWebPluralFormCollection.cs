/*
 * Pages plural-form entries from api/pluralforms/list into a virtualized collection, setting
 * offset, limit and sort on the plain list form before each count and list request.
 */
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using ListForm = OBVATO.WebApi.Client.ListForm;

namespace AlvoBex.Client
{
    public class VirtualizedWebPluralFormCollection : VirtualizedDatacontractCollection<PluralFormViewModel>
    {
        /// <summary>
        /// ListForm here is the web API client type named by the alias above, so any form of that
        /// type can be passed.
        /// </summary>
        public VirtualizedWebPluralFormCollection(AlvoBexClient api, ListForm listForm)
            : base(api, listForm)
        {
        }

        public override long GetRealCount()
        {
            const string path = "api/pluralforms/list";
            return ATList.GetListCount(API, path, ListForm, true);
        }

        /// <summary>
        /// For startIndex 50 and count 25 the form gets Offset 50 and Limit 25; the total is
        /// fetched first, then the rows.
        /// </summary>
        protected override IList<PluralFormViewModel> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            ListForm.Offset = startIndex;
            ListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);

            const string path = "api/pluralforms/list";
            overallCount = (int)ATList.GetListCount(API, path, ListForm, false);
            return ATList.GetList<PluralFormViewModel>(API, path, ListForm, false);
        }

        /// <summary>
        /// Maps the four singular and plural gender forms plus ExtraKey to server fields of the
        /// same names.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.MasculineSingular", "MasculineSingular");
            m_AttributesMapping.Add("Data.FeminineSingular", "FeminineSingular");
            m_AttributesMapping.Add("Data.MasculinePlural", "MasculinePlural");
            m_AttributesMapping.Add("Data.FemininePlural", "FemininePlural");
            m_AttributesMapping.Add("Data.ExtraKey", "ExtraKey");
        }
    }
}
