/*
 * Builds the tile menu entry that opens the multi-view recorded activity report, using the same
 * view class as the invoiced report with false as its fourth argument. No dialog is shown. Without
 * matter ids it reports from the current fiscal-year start to the end GetNewest picks between the
 * fiscal-year end and today. With matter ids the range stays null.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Core.UI.ViewModels;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public class ARRecordedActivityReportMenuModel : JCTileItemMenuModel
    {
        #region private variables

        private JCMainInvoicedActivityView m_RecActReportView;
        private int[] m_MatterIds = null;

        #endregion

        public ARRecordedActivityReportMenuModel(int[] matterIds, Context context, JCContainerManager containerManager = null)
            :base(ModelStrings.RecordedActivityReportMenu, context, containerManager)
        {
            m_MatterIds = matterIds;
            Icon = new JCIcon("RecordedActivityIcon"); 
            // The same six grouping modes, in the same order, as the invoiced report menu.
            InvoicedActivityViewType[] viewTypes = new InvoicedActivityViewType[]
            {
                InvoicedActivityViewType.Detailed,
                InvoicedActivityViewType.Matters,
                InvoicedActivityViewType.Employee,
                InvoicedActivityViewType.EmployeeMatter,
                InvoicedActivityViewType.EmployeeCode,
                InvoicedActivityViewType.Code
            };
            DoCommand = new RelayCommand((x) =>
            {
                DateRange dateRange = null;
                // Null and empty arrays both take this branch.
                if (m_MatterIds == null || !m_MatterIds.Any())
                {
                    var dates = Core.BusinessTools.Ledger.BTGL.CurrentFiscalYear(Context);
                    dateRange = new DateRange(dates.Start, dates.End.GetNewest(DateTime.Today));
                }
                //create a new report for all the matters
                m_RecActReportView = new JCMainInvoicedActivityView(m_MatterIds, dateRange, viewTypes, false, context, ContainerManager, false, true);
                // The title is only the menu name, without the date range text that the
                // ARRecordedActivityMenuModel title carries.
                m_RecActReportView.Title = Name;
                ContainerManager.SetContent(m_RecActReportView.ControlView);
            });
        }
    }
}
