/*
 * Builds the tile menu entry that opens an invoiced activity report in the container. When the
 * command runs without matter ids, a report parameter dialog asks for a date range first. With
 * matter ids, the range stays null and the report is built for those matters. Each run builds a
 * new view and replaces the one kept from the previous run.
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
    public class ARInvoicedActivityMenuModel : JCTileItemMenuModel
    {
        #region private variables

        private InvoicedActivityMainView m_tecView;
        /// <summary>
        /// Null or empty means no matter filter, which is what brings up the date dialog below.
        /// </summary>
        private int[] m_MatterIds = null;

        #endregion

        public ARInvoicedActivityMenuModel(int[] matterIds, Context context, JCContainerManager containerManager = null)
            : base(ModelStrings.InvoicedActivityReportMenu, context, containerManager)
        {
            m_MatterIds = matterIds;
            Icon = new JCIcon("InvoicedActivityIcon");
            DoCommand = new RelayCommand((x) =>
                {
                    DateRange dateRange = null;
                    if (m_MatterIds == null || !m_MatterIds.Any())
                    {
                        ReportParamsModel model = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context, ReportBuilderParams.DateRange, OBVATO.Classes.ReportSystemIds.ARInvoicedActivities), true);
                        var dates = Core.BusinessTools.Ledger.BTGL.CurrentFiscalYear(Context);
                        model.StartDate = dates.Start;
                        ReportParamsView view = new ReportParamsView(model);
                        // Cancelling the dialog returns here, so no view is built and the
                        // container keeps its current content.
                        if (!view.ShowDialog()) return;
                        dateRange = new DateRange(model.StartDate, model.EndDate);
                    }
                    m_tecView = new InvoicedActivityMainView(new InvoicedActivityMainModel(m_MatterIds, dateRange, Context, 0), ContainerManager);
                    m_tecView.Title = Name;
                    ContainerManager.SetContent(m_tecView.ControlView);
                });
        }
    }
}
