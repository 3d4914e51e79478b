/*
 * Builds a detailed matter report grid: the constructor declares its columns, and LoadReport fills
 * the rows in the background while a progress display runs. LoadReport wires the progress model's
 * start action to run DoLoadReport on a task and end the progress afterward. It wires the cancel
 * action to signal a token that DoLoadReport hands to the report generator. The generated rows
 * replace Collection; a failure is shown to the user as an error message instead of being thrown.
 * The model starts with no rows, so the grid stays empty until a load succeeds.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.ControlModels;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCMatterDetailedReportModel : JCCollectionView
    {
        /// <summary>
        /// The base receives a null collection, so rows arrive only when DoLoadReport assigns
        /// Collection.
        /// </summary>
        public JCMatterDetailedReportModel(Context context) : base(null, context)
        {
            ModelUniqueTag = "JCMatterDetailedReportModel";

            // Columns appear in the order they are added here. Each pairs a header string with the
            // name of the report-row property it shows; text, date, decimal or boolean column
            // types are chosen per field, and only the date columns are given the context.
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Number, "MatterNumber"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ClientNum, "ClientNumber"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Office, "Office"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Type, "MatterType"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Status, "MatterState"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Description, "Description"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ClientId, "ClientId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Client, "ClientName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ClientRef, "ClientNoRef"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ERDId, "ERDId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ERD, "ERDName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ERCId, "ERCId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ERC, "ERCName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_PayerId, "InvoicedToId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Payer, "InvoicedToName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_AttentionId, "AttentionId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Attention, "AttentionName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_EmployeeId, "EmployeeId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Employee, "EmployeeName"));
            ColumnDefinitions.Add(new JCDateColumnDefinition(Business.Model.ColumnStrings.Col_OpenedAt, "OpenDate", context));
            ColumnDefinitions.Add(new JCDateColumnDefinition(Business.Model.ColumnStrings.Col_ClosedAt, "CloseDate", context));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Box, "Box"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_FilingPlace, "Storage"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_IntervenorId, "IntervenorId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Intervenor, "IntervenorName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_IntervenorRole, "IntervenorRole"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_RelationId, "IntervenorRelationId"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Relation, "IntervenorRelationName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_RelationRole, "IntervenorRelationRole"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_CourtNumber, "CourtNumber"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_CourtName, "CourtName"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_EventLocation, "EventLocation"));
            ColumnDefinitions.Add(new JCDateColumnDefinition(Business.Model.ColumnStrings.Col_EventDate, "EventDate", context));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_OtherDateType, "OtherValue"));
            ColumnDefinitions.Add(new JCDateColumnDefinition(Business.Model.ColumnStrings.Col_OtherDate, "OtherDate", context));
            ColumnDefinitions.Add(new JCDecimalColumnDefinition(Business.Model.ColumnStrings.Col_AppealAmount, "RecoursAmount"));
            ColumnDefinitions.Add(new JCDecimalColumnDefinition(Business.Model.ColumnStrings.Col_SettlementAmount, "SettlementAmount"));
            ColumnDefinitions.Add(new JCDecimalColumnDefinition(Business.Model.ColumnStrings.Col_RiskOfLoss, "RiskOfLoss"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ClassDef, "ClassificationDef"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ClassItem, "ClassificationValue"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Note, "NoteValue"));
            // This header is the note date column string followed by a space and
            // UIStrings.NoteDate.
            ColumnDefinitions.Add(new JCDateColumnDefinition(Business.Model.ColumnStrings.Col_NoteDate + " " + UIStrings.NoteDate, "NoteDate", context));
            ColumnDefinitions.Add(new JCDateColumnDefinition(Business.Model.ColumnStrings.Col_LastActivity, "LastActivityDate", context));
            ColumnDefinitions.Add(new JCBooleanColumnDefinition(Business.Model.ColumnStrings.Col_ExternalMatter, "External"));
            ColumnDefinitions.Add(new JCBooleanColumnDefinition(Business.Model.ColumnStrings.Col_ChinaWall, "Restricted"));
            ColumnDefinitions.Add(new JCDateColumnDefinition(Business.Model.ColumnStrings.Col_LastTouch, "LastUpdate", context));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.CoreStrings.Txt_CorpoCurrentLegalSystem, "CurrentLegalSystem")); 
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.CoreStrings.Txt_CorpoConstLegalSystem, "InititalLegalSystem"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_Tarification, "PriceMode"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ParentMatter, "ParentMatter"));
            ColumnDefinitions.Add(new JCTextColumnDefinition(Business.Model.ColumnStrings.Col_ParentInstance, "ParentInstance"));
        }

        /// <summary>
        /// Implement Identity on Matter
        /// </summary>
        protected override object GetId(object item) => (item as Matter).Id;

        /// <summary>
        /// Load report data
        /// </summary>
        public bool LoadReport(IEnumerable<Matter> matters = null)
        {
            // Each call gets its own token source, so cancelling one load does not affect another;
            // the token reaches the report generator through DoLoadReport.
            var cancelReport = new System.Threading.CancellationTokenSource();
            // The progress model is local, so the start and cancel lambdas below capture it along
            // with matters and the token source.
            JCProgressModel m_Progress = new JCProgressModel(new Core.Types.JCProgress());
            m_Progress.Title = "";
            // This is the description shown before generation starts; the same progress object is
            // later passed to the generator.
            m_Progress.Progress.Description = UIStrings.Initialization;
            // Generation runs on a task-pool thread rather than on the caller's thread.
            m_Progress.OnStartAction = () =>
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    DoLoadReport(matters, m_Progress.Progress, cancelReport.Token);
                }).ContinueWith(x =>
                {
                    // A continuation with no options runs whether the task completed, faulted or
                    // was cancelled, so End is reached once generation finishes in any way.
                    m_Progress.End();
                });
            };
            // Cancelling only signals the token, from another task; whether and when generation
            // stops depends on the generator checking that token.
            m_Progress.OnCancelAction = () =>
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    cancelReport.Cancel();
                });
            };
            // The caller gets Start's result unchanged; the rows themselves are produced on the
            // background task, not by this return.
            return m_Progress.Start();
        }
        /// <summary>
        /// Do the report generation
        /// </summary>
        /// <param name="matters"></param>
        /// <param name="progress"></param>
        /// <param name="cancelToken"></param>
        protected virtual void DoLoadReport(IEnumerable<Matter> matters, JCProgress progress, CancellationToken cancelToken)
        {
            // The method is virtual, so a derived model can produce Collection another way. When
            // it is called from LoadReport, it runs on the background task.
            try
            {
                // matters is passed through unchanged, including null, together with the progress
                // object and the token.
                Collection = BTMatterReportGenerator.GetJCMatterDetailedReport(Context, matters, progress, cancelToken);
            }
            catch (Exception e)
            {
                // Any exception from the generator, including a cancellation that throws, is
                // reported as an error message. Collection then keeps its previous rows and the
                // method returns normally.
                JCMsgBox.ShowError(e.Message);
            }
        }

        /// <summary>
        /// Standard string, 
        /// </summary>
        protected string IdStr(string str) => str + " (" + UIStrings.StringListIStringId + ")";

        #region Logging
        /// <summary>
        /// Logger
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Gets the logger
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("JCMatterDetailedReportModel"));
        #endregion
    }
}
