/*
 * Builds the tile menu entry that opens the multi-view invoiced activity report without asking the
 * user for dates. With no matter ids it reports over the current fiscal year; with matter ids it
 * passes a null range. It differs from ARRecordedActivityReportMenuModel only in its menu string,
 * its icon and the true passed as the fourth argument of the view.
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
    public class ARInvoicedActivityReportMenuModel : JCTileItemMenuModel
    {
        #region private variables

        private JCMainInvoicedActivityView m_RecActReportView;
        private int[] m_MatterIds = null;

        #endregion

        public ARInvoicedActivityReportMenuModel(int[] matterIds, Context context, JCContainerManager containerManager = null)
            : base(ModelStrings.InvoicedActivityReportMenu, context, containerManager)
        {
            m_MatterIds = matterIds;
            Icon = new JCIcon("InvoicedActivityIcon");
            // Grouping modes offered by the report view, in this order, with Detailed first.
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
                // Any() on an empty array is false, so an empty array is treated like null.
                if (m_MatterIds == null || !m_MatterIds.Any())
                {
                    var dates = Core.BusinessTools.Ledger.BTGL.CurrentFiscalYear(Context);
                    // Starts at the fiscal-year start; the end is whatever GetNewest returns when
                    // given the fiscal-year end and today's date.
                    dateRange = new DateRange(dates.Start, dates.End.GetNewest(DateTime.Today));
                }

                m_RecActReportView = new JCMainInvoicedActivityView(m_MatterIds, dateRange, viewTypes, true, context, ContainerManager, false, true);
                m_RecActReportView.Title = Name;
                ContainerManager.SetContent(m_RecActReportView.ControlView);
            });
        }
    }
}
