/*
 * Builds the tile menu entry that opens a recorded activity report, either for the given matters
 * or for a date range the user picks when none are given. It reuses InvoicedActivityMainView. It
 * is told apart from the invoiced menu by the ARMatterRecordedActivities report id, which goes
 * both to the parameter dialog and to the model.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Model;
using OBVATO.Utilities.Helpers;
using System.Linq;

namespace OBVATO.Business.UI
{
    public class ARRecordedActivityMenuModel : JCTileItemMenuModel
    {
        #region private variables

        private InvoicedActivityMainView m_tecView;
        private int[] m_MatterIds = null;

        #endregion

        public ARRecordedActivityMenuModel(int[] matterIds, Context context, JCContainerManager containerManager = null)
            : base(ModelStrings.RecordedActivityReportMenu, context, containerManager)
        {
            m_MatterIds = matterIds;
            Icon = new JCIcon("RecordedActivityIcon");
            DoCommand = new RelayCommand((x) =>
                {
                    DateRange dateRange = null;
                    if (m_MatterIds == null || !m_MatterIds.Any())
                    {
                        ReportParamsModel model = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context, ReportBuilderParams.DateRange, OBVATO.Classes.ReportSystemIds.ARMatterRecordedActivities), true);
                        var dates = Core.BusinessTools.Ledger.BTGL.CurrentFiscalYear(Context);
                        // Only the start is prefilled with the fiscal-year start; the end is left
                        // as the parameter model sets it.
                        model.StartDate = dates.Start;
                        ReportParamsView view = new ReportParamsView(model);
                        if (!view.ShowDialog()) return;
                        dateRange = new DateRange(model.StartDate, model.EndDate);
                    }
                    m_tecView = new InvoicedActivityMainView(new InvoicedActivityMainModel(m_MatterIds, dateRange, Context, OBVATO.Classes.ReportSystemIds.ARMatterRecordedActivities), ContainerManager);
                    // The title gets the date range text appended, and when matter ids were given,
                    // dateRange is still null at this point.
                    m_tecView.Title = Name + BTRpData.GetDateRangeString(dateRange);
                    ContainerManager.SetContent(m_tecView.ControlView);
                });
        }
    }
}
