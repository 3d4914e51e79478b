/*
 * Shows share categories and their rights as a table in a collection view. The constructor defines
 * fifteen text columns. LoadReport opens a progress dialog whose start action runs DoLoadReport on
 * a background task and ends the dialog when that task finishes. DoLoadReport takes the rows from
 * BTShareCategoryReportGenerator and stores them in Collection, and the dialog's cancel action
 * signals the token that the generator receives.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Jcollection view to all rights wiith their corresponding category inside a collection
    /// </summary>
    public class JCShareCategoryDetailedReportModel : JCCollectionView
    {
        /// <summary>
        /// Backing field for the Log property; it stays null until Log is first read.
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        public JCShareCategoryDetailedReportModel(Context context) : base(null, context)
        {
            ModelUniqueTag = "JCShareCategoryDetailedReportModel";

            // Each definition pairs a header taken from UIStrings with the name of a report-row
            // property, spelled exactly as given here, such as "DividendCumulativ".
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryName, "CategoryName", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryValuePerShare, "NominalValue", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryVote, "VoteRight", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryDividend, "DividendRight", false, false));
            // The header joins two labels, the dividend label followed by the cumulative label in
            // parentheses, so one category can show several dividend columns.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryDividend + " (" + UIStrings.ShareCategoryDividendIsCumulative + ")", "DividendCumulativ", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryDividend + " (" + UIStrings.ShareCategoryDividendRank + ")", "DividendOrder", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryReimbursementRight, "ReimbursementRight", false, false));
            // The reimbursement order column reuses the dividend rank label for its suffix.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryReimbursementRight + " (" + UIStrings.ShareCategoryDividendRank + ")", "ReimbursementOrder", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryProfitRight, "ProfitRight", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryPurchaseRight, "PurchaseRight", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryShareholderRedemptionRight, "ShareholderRedemption", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryCompanyRedemptionRight, "CompanyRedemption", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryTransfertRestriction, "Trade", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryVetoRight, "VetoRight", false, false));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryPreemptionRight, "PreemptionRight", false, false));
        }
        
        #region overrides
        /// <summary>
        /// get the id for comparison
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override object GetId(object item)
        {
            // Items must be ShareCategory instances; any other type makes this cast throw
            // InvalidCastException.
            return ((ShareCategory)item).Id;
        }
        #endregion overrides

        #region public methods

        /// <summary>
        /// A null shareCategories value is passed unchanged to the generator. The return value is
        /// whatever the progress model's Start returns.
        /// </summary>
        public bool LoadReport(IEnumerable<ShareCategory> shareCategories = null)
        {
            // One source is shared by the start and cancel actions, so cancelling the dialog
            // reaches the running load through its token.
            CancellationTokenSource cancelReport = new CancellationTokenSource();

            var m_Progress = new JCProgressModel(new JCProgress(), null);
            m_Progress.Title = UIStrings.ShareCategoryDetailedReportTitle;
            m_Progress.Progress.Description = UIStrings.Initialization;

            m_Progress.OnStartAction = delegate
            {
                // The load runs off the calling thread. A ContinueWith with no options runs
                // whether the task completes, faults or is cancelled, so End is always called.
                Task.Factory.StartNew(delegate
                {
                    DoLoadReport(shareCategories, m_Progress.Progress, cancelReport.Token);
                }).ContinueWith(delegate { m_Progress.End(); });
            };

            m_Progress.OnCancelAction = delegate
            {
                // Cancel is also requested on a task. Stopping depends on the generator checking
                // the token.
                Task.Factory.StartNew(delegate { cancelReport.Cancel(); });
            };

            return m_Progress.Start();
        }

        /// <summary>
        /// Load report
        /// </summary>
        protected void DoLoadReport(IEnumerable<ShareCategory> shareCategories, JCProgress progress, CancellationToken cancelToken)
        {
            try
            {
                // The generator's result is cast to IList and set on Collection from the
                // background task.
                Collection = (IList)BTShareCategoryReportGenerator.GetShareCategoryDetailedReport(Context, shareCategories, progress, cancelToken);
            }
            catch (Exception ex)
            {
                // On any exception the message is shown and Collection keeps its previous value.
                JCMsgBox.ShowError(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// The logger is created only on first access and then reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("JShareCategoryDetailedReportModel");
                }
                return m_logger;
            }
        }
    }
}
