/*
 * Pages app-environment report items from api/app-env-management/list for a virtualized list.
 * LoadRange writes the requested window and sort into the shared ListForm. It then asks ATList for
 * the total count and for the page, using that same form. The form must be set before both calls.
 * GetRealCount makes the count call with its last flag true, where LoadRange passes false.
 */
using OBVATO.WebApi.Client;
using System.Collections.Generic;

namespace OBVATO.AuthenticationApi.Client
{
    public class VirtualizedWebAppEnvCollection : VirtualizedDatacontractCollection<AppEnvReportItemViewModel>
    {
        public VirtualizedWebAppEnvCollection(AuthenticatioAPIClient api, ListForm listForm) : base(api, listForm)
        {
        }

        public override long GetRealCount()
        {
            return ATList.GetListCount(API, "api/app-env-management/list", ListForm, true);
        }

        protected override IList<AppEnvReportItemViewModel> LoadRange(int startIndex, int count, System.ComponentModel.SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // Changes the shared ListForm itself, so it keeps this page's window afterwards. For
            // example, startIndex 100 and count 50 give Offset 100 and Limit 50.
            ListForm.Offset = startIndex;
            ListForm.Limit = (uint)count;
            SetSortDescriptor(sortDescriptions);

            overallCount = (int)ATList.GetListCount(API, "api/app-env-management/list", ListForm, false);

            return ATList.GetList<AppEnvReportItemViewModel>(API, "api/app-env-management/list", ListForm, false);
        }

        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.AppEnvKey", "AppEnvKey");
            m_AttributesMapping.Add("Data.Name", "Name");
            m_AttributesMapping.Add("Data.AppVersion", "AppVersion");
            m_AttributesMapping.Add("Data.RunningState", "RunningState");

        }
    }
}
