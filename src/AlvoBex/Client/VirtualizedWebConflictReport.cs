/*
 * Pages conflict report rows for one registration key from the server into a virtualized list,
 * through the client given to the constructor rather than the base class's. Each page load sets
 * offset, limit and sort on the shared conflict list form, then asks ATConflict for the total and
 * the rows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.DataContracts;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class VirtualizedWebConflictReport : VirtualizedDatacontractCollection<ConflictReportItemViewModel>
    {
        private WebAPIClient m_Api;
        private string m_RegistrationKey;

        /// <summary>
        /// Accepts any WebAPIClient, not only AlvoBexClient.
        /// </summary>
        public VirtualizedWebConflictReport(WebAPIClient api, string registrationKey, ConflictListForm listForm)
            : base(null, listForm)
        {
            // The base receives no client, so every ATConflict call goes through this stored one
            // via API.
            m_Api = api;
            m_RegistrationKey = registrationKey;
        }

        public WebAPIClient API => m_Api;
        public string RegistrationKey => m_RegistrationKey;

        public ConflictListForm ConflictListForm => ListForm as ConflictListForm;

        public override long GetRealCount()
        {
            return ATConflict.GetListCount(API, RegistrationKey, ConflictListForm, true);
        }

        /// <summary>
        /// Two server calls per page, the count and then the rows. For startIndex 200 and count 50
        /// the form asks for rows 200 to 249; Offset and Limit stay on the form after the call.
        /// </summary>
        protected override IList<ConflictReportItemViewModel> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            ConflictListForm.Offset = startIndex;
            ConflictListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);

            overallCount = (int)ATConflict.GetListCount(API, RegistrationKey, ConflictListForm, false);
            return ATConflict.GetList(API, RegistrationKey, ConflictListForm);
        }

        /// <summary>
        /// Maps each Data.* property path to the server field of the same name.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Associate", "Associate");
            m_AttributesMapping.Add("Data.ClosedOn", "ClosedOn");
            m_AttributesMapping.Add("Data.Description", "Description");
            m_AttributesMapping.Add("Data.Entity", "Entity");
            m_AttributesMapping.Add("Data.Number", "Number");
            m_AttributesMapping.Add("Data.OpenedOn", "OpenedOn");
            m_AttributesMapping.Add("Data.Relation", "Relation");
            m_AttributesMapping.Add("Data.Result", "Result");
            m_AttributesMapping.Add("Data.Source", "Source");
        }
    }
}
