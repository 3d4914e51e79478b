/*
 * Static helpers for the ledger screens. Each lookup first loads candidate records and, when a
 * single match is clear, returns it without asking the user; otherwise it opens a selection dialog
 * filtered by the search text. Each edit helper checks read access, loads the record by id and
 * opens the modal view for it; sub-ledger transactions go to a view chosen by their transaction
 * type. The remaining helpers print a supplier check with a bank-specific template, prompt for a
 * client's tax group, and build or swap the balance-today toggle on a toolbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.MetaData;
using OBVATO.ConflictModule;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger.Reconciliation;
using OBVATO.Core.Controller.Ledger.Reports;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Core.ErrorCategory;
using OBVATO.Core.Extensions;
using OBVATO.Core.DataImporter;
using OBVATO.Core.DataObjects.Ledger.Trust;
using OBVATO.SYRANOR;
using OBVATO.SYRANOR.BusinessTools;
using OBVATO.Licensing;
using OBVATO.Core.UI.Controls;
using OBVATO.Core.BusinessTools.DataConverter;
using OBVATO.Core.DataObjects.Suggestions;
using System.Data.SqlClient;
using OBVATO.ValriRio.Word;
using OBVATO.ValriRio.Fields;
using OBVATO.Core.MetaData.MatterFields;
using OBVATO.Core.DataObjects.MatterFields;
using OBVATO.Core.BusinessTools.Exceptions;
using OBVATO.Core.Retriever;
using OBVATO.Core.GoogleCalendar;
using System.Web;
using OBVATO.Core.DataObjects.Suggestions.Retrievers;
using OBVATO.Business.Model.MatterFields;
using OBVATO.Core.DataObjects.Ledger;
using OBVATO.Core.Extensions.DataObjects.Ledger;
using OBVATO.Core.Extensions.DataObjects.MatterFields;
using OBVATO.Core.ErrorChecker;
using OBVATO.Core.BusinessTools.Ledger.Reports;
using OBVATO.Core.Processing.DataObjects;
using OBVATO.Core.Processing;
using OBVATO.Core.BusinessTools.Ledger.Processing;
using OBVATO.Core.DataObjects.Ledger.Processing;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Media.Animation;
using OBVATO.Utilities.Extensions;
using Application = System.Windows.Application;
using Bitmap = System.Drawing.Bitmap;
using OBVATO.Core.MetaData.Forms.Metro;
using OBVATO.Core.Sage;
using OBVATO.Core.UI.Controls.FilterBuilder.ViewModel;
using OBVATO.Business.Retriever.Criteria;
using OBVATO.Core.Extensions.DataObjects;
using OBVATO.Business.Model.Forms.Metro;
using OBVATO.Core.DataObjects.Script;
using OBVATO.Business.Model.Timesheet;
using OBVATO.Business.Model.FirmAccounting;
using OBVATO.Business.Model.Pdf;
using OBVATO.ValriRio.Pdf;
using OBVATO.ValriRio;
using OBVATO.Utilities.RegularExpressions;
using OBVATO.FileSharing.Client;
using OBVATO.Core.UI.ViewModelControl;
using OBVATO.Business.Retriever;
using OBVATO.Core.DataObjects.AccountingRules;
using OBVATO.Core.UI.AccountingRule;
using OBVATO.Core.Ontario.Litigation;
using System.Windows.Interop;
using System.Windows.Shell;
using OBVATO.Core.DataObjects.Finance;
using OBVATO.Core.Message;
using System.ServiceModel;
using OBVATO.ConflictClient;
using OBVATO.Core.Remote.WebRtc;
using OBVATO.Core.UI.MessageView;
using OBVATO.Core.MetaData.MatterFields.AutoFillImport;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.Ontario.SCJ;
using OBVATO.Core.CourtDates;
using OBVATO.Core.DataObjects.Code.ScanProject;
using OBVATO.CRM.UI;
using UIStrings = OBVATO.Core.UI.UIStrings;
using SortOrder = OBVATO.Core.DataObjects.SortOrder;
using System.IO;
using OBVATO.Core.Utils;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Business.UI.Control;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    #region Business

    public static class LedgerHelper
    {
        /// <summary>
        /// Returns the chosen GL account, or null when read access is denied or the dialog is
        /// cancelled. The categories and subCategories arrays are ANDed when both are given. With
        /// neither given, the load still excludes accounts whose category is NotDefined.
        /// </summary>
        public static GLAccount LookForSimilarGLAccountNumber(Context context, string searchString, GLAccountCategory[] categories = null, GLAccountSubCategory[] subCategories = null, bool returnSingleResult = true, bool displayDebitCredit = true)
        {
            GLAccount glAccount = null;
            // Without read access on the GL account feature, an error is shown and null is
            // returned before anything is loaded.
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerGLAccountFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return glAccount;
            }

            var accounts = new GLAccountCollection(context);
            var subCriteria = new Criteria();
            if (categories != null && categories.Length > 0)
                subCriteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, categories, Criterion.Operators.IsIn), Criteria.LogicalOperartors.And);
            if (subCategories != null && subCategories.Length > 0)
                subCriteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.SubCategory, subCategories, Criterion.Operators.IsIn), Criteria.LogicalOperartors.And);
            // With no category filter given, this criterion makes sure the load never includes
            // accounts in the NotDefined category.
            if (subCriteria.Count == 0)
                subCriteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.NotDefined, Criterion.Operators.Different));

            if (subCriteria.Count > 0)
                accounts.Load(subCriteria);
            else
                accounts.Load();

            // The selector is built over the full loaded collection. Its text filter only narrows
            // what the view shows, so the accounts collection itself still holds every loaded
            // account.
            var selector = new GLAccountCollectionView(accounts, context, false, displayDebitCredit);
            selector.CloseOnSelect = true;
            selector.AllowSelectionMultiple = false;

            // The filter has to be set and applied before the count below is read, because that
            // count is taken from the filtered view.
            selector.Filter = searchString;
            selector.UpdateFilter();


            // Shortcut path: when the text filter leaves exactly one account, it is returned with
            // no dialog at all.
            if (returnSingleResult)
            {
                var collectionView = selector.CollectionView as CollectionView;
                if (collectionView.Count == 1)
                    return collectionView.GetItemAt(0) as GLAccount;
                else
                {
                    // With several or zero filtered hits, an exact number match wins, ignoring
                    // case, and it is searched among all loaded accounts. Example: "4100" filters
                    // to both 4100 and 41001, so the count is 2, and the account numbered 4100 is
                    // returned.
                    if (!string.IsNullOrEmpty(searchString))
                    {
                        var result = accounts.FirstOrDefault(x => x.Number.ToUpper() == searchString.ToUpper());
                        if (result != null)
                            return result;
                    }
                }
            }

            // Falls through to the interactive dialog. Only a selected item that really is a
            // GLAccount is returned; a cancel or any other item type yields null.
            if (selector.ShowDialog())
            {
                if (selector.SelectedItem != null)
                {
                    if (selector.SelectedItem is GLAccount)
                        glAccount = selector.SelectedItem as GLAccount;
                }
            }

            return glAccount;
        }

        /// <summary>
        /// Same lookup pattern as the GL account search, applied to financial templates. A null
        /// type loads every template; otherwise only templates of that type are loaded. The
        /// exact-match fallback compares Name.Value, ignoring case.
        /// </summary>
        public static FinancialTemplate LookForSimilarTemplateName(Context context, FinancialTemplateType? type, string searchString, bool returnSingleResult = true)
        {
            FinancialTemplate template = null;
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MainFinanceTab, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return template;
            }

            var templates = new FinancialTemplateCollection(context);

            if (type.HasValue)
                templates.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, type.Value, Criterion.Operators.Equal));
            else
                templates.Load();

            var selector = new FinancialTemplateCollectionView(templates, context);
            selector.CloseOnSelect = true;
            selector.AllowSelectionMultiple = false;

            selector.Filter = searchString;
            selector.UpdateFilter();


            if (returnSingleResult)
            {
                var collectionView = selector.CollectionView as CollectionView;
                if (collectionView.Count == 1)
                    return collectionView.GetItemAt(0) as FinancialTemplate;
                else
                {
                    if (!string.IsNullOrEmpty(searchString))
                    {
                        // The comparison is made against all loaded templates, not only those left
                        // by the filter. A template whose Name.Value equals the search text, in
                        // any case, is returned even if several templates passed the filter.
                        var result = templates.FirstOrDefault(x => x.Name.Value.ToUpper() == searchString.ToUpper());
                        if (result != null)
                            return result;
                    }
                }
            }

            if (selector.ShowDialog())
            {
                if (selector.SelectedItem != null)
                {
                    if (selector.SelectedItem is FinancialTemplate)
                        template = selector.SelectedItem as FinancialTemplate;
                }
            }

            return template;
        }

        /// <summary>
        /// Looks up a sub-ledger transaction restricted to the given type codes. Unlike the other
        /// lookups it does no permission check, and it uses the server-side index search instead of
        /// a loaded collection. A matched entry is turned into a full transaction through
        /// SubLedgerTransactionCreator.
        /// </summary>
        public static SubLedgerTransaction LookForSimilarSubLedgerTransactionNumber(Context context, string searchString, int[] types, bool returnSingleResult = true)
        {
            SubLedgerTransaction transaction = null;

            var subCriter = new Criteria();
            subCriter.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, types, Criterion.Operators.IsIn));

            if (returnSingleResult)
            {
                // Sorting by ascending id makes the search results come back in a stable order.
                var sort = new SortDescriptor();
                sort.Add(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Asc);

                // An empty search text is passed as null, so only the type criterion applies. Only
                // a result count of exactly one is taken as an unambiguous match.
                var results = BTSubLedgerTransaction.SearchSubLedgerTransactions(context, sort, !string.IsNullOrEmpty(searchString) ? new[] { searchString } : null, null, subCriter, null, 2, 0);
                if (results.Count == 1)
                    return (SubLedgerTransaction)Singleton<SubLedgerTransactionCreator>.Instance.Create(results[0].Id, context);
                else
                {
                    // Second attempt: a Like match on the transaction number within the same
                    // types, sorted by ascending id. The lowest-id match is loaded, and it is
                    // returned when the load yields one entry.
                    if (!string.IsNullOrEmpty(searchString))
                    {
                        var matchResults = new IndexedSubLedgerTransactionCollection(context);
                        matchResults.SortDescriptor.Add(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Asc);

                        subCriter = new Criteria();
                        subCriter.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, types, Criterion.Operators.IsIn));
                        subCriter.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number, searchString, Criterion.Operators.Like), Criteria.LogicalOperartors.And);

                        matchResults.Load(subCriter, 0, 1);

                        if (matchResults.Count == 1)
                            return (SubLedgerTransaction)Singleton<SubLedgerTransactionCreator>.Instance.Create(matchResults[0].Id, context);
                    }
                }
            }

            // The criteria are rebuilt here because subCriter may have been replaced at the step
            // above by one that includes the Number Like test. The dialog must list every
            // transaction of the given types, with the search text applied only as its filter.
            subCriter = new Criteria();
            subCriter.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, types, Criterion.Operators.IsIn));

            var transView = new IndexedSubLedgerTransactionCollectionView(subCriter, null, context);
            transView.AllowSelectionMultiple = false;
            transView.Filter = searchString;
            // Loading is started asynchronously, so the dialog can open while the list is still
            // filling.
            transView.InitializeAsync();

            if (transView.ShowDialog())
                transaction = transView.GetSelectedTransaction();

            // The collection is detached whether the dialog was confirmed or cancelled.
            transView.DetachCollection();
            return transaction;
        }

        /// <summary>
        /// Opens the editor that matches the transaction's type. Immutable transactions are refused
        /// with the reason returned by TransactionIsImmutable. Types with no case below open
        /// nothing, but the transaction is still refreshed at the end.
        /// </summary>
        public static void EditSubLedgerTransaction(int clTransId, Context context)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MainFinanceTab, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }

            var subTrans = Singleton<SubLedgerTransactionCreator>.Instance.Create(clTransId, context);
            if (subTrans == null)
                return;

            var error = string.Empty;
            // The out parameter carries the message shown to the user when the transaction cannot
            // be opened for editing.
            if (BTSubLedgerTransaction.TransactionIsImmutable(subTrans, out error))
            {
                JCMsgBox.ShowError(error);
                return;
            }

            switch (subTrans.TransType)
            {
                // Invoices, provisional invoices and WIP cancellations are shown as their stored
                // report, not as an edit form. They need a ClientTransaction whose invoice still
                // has report data.
                case SubLedgerTransactionType.Invoice:
                case SubLedgerTransactionType.ProvisionalInvoice:
                case SubLedgerTransactionType.CancelWIP:
                    var clTrans = subTrans as ClientTransaction;
                    if (clTrans != null && clTrans.Invoice != null && !string.IsNullOrEmpty(clTrans.Invoice.ReportData))
                    {
                        // CancelWIP rebuilds a cancellation report; the other two types rebuild an
                        // invoice report. Both are built from the same stored ReportData string.
                        var report = clTrans.TransType == SubLedgerTransactionType.CancelWIP ?
                            new ClientCancelWIPReport(context, clTrans.Invoice.ReportData) :
                            new ClientInvoiceReport(context, clTrans.Invoice.ReportData);


                        // A stored report name replaces the default template file, resolved under
                        // the report's base path.
                        if (!string.IsNullOrEmpty(clTrans.Invoice.ReportName))
                            report.TemplateFileName = Path.Combine(report.BaseReportPath, clTrans.Invoice.ReportName);

                        // The reminders button is added only when a report view was actually
                        // returned.
                        var view = JCReportingHelper.Show(report);
                        if (view != null)
                            view.LeftToolbarItems.Add(new JCStandardToolbarItemModel(Application.Current.FindResource("ReminderButton") as Style, new RelayCommand(x =>
                            {
                                // The reminders dialog lists the activities whose InvoiceId equals
                                // this transaction's id, limited to the transaction's matter. The
                                // filter is switched on before the dialog opens.
                                var criteria = new Criteria();
                                criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, clTrans.Id, Criterion.Operators.Equal));

                                var reportView = new ActivityReportView(new[] { clTrans.MatterId }, clTrans.Context, null, presetCriteria: criteria);
                                reportView.Title = reportView.GetDefaultTitle();
                                reportView.InitializeAsync();
                                reportView.ExecuteToggleFilterActiveCommand(null);
                                reportView.ShowDialog();
                            }, x => true), UIStrings.TxtReminders));
                    }
                    else
                    {
                            
                            // An invoice that exists but has no report data first shows the
                            // missing-data error, then the transaction-unavailable message. In
                            // expert mode that message includes the transaction id and the
                            // executable version. Both branches on the entry count show the same
                            // message.
                            if (subTrans is ClientTransaction && ((ClientTransaction)subTrans).Invoice != null && string.IsNullOrEmpty(((ClientTransaction)subTrans).Invoice.ReportData))
                            {
                                JCMsgBox.ShowError(BUIStrings.ErrInvoiceDataMissing);
                                if (((ClientTransaction)subTrans).Invoice.Entries.Count > 0)
                                {
                                    if (Singleton<JCServices.Preferences>.Instance.ExpertMode)
                                    {
                                        var mes = string.Format(BUIStrings.ErrTransactionUnavailableForException, subTrans.Id, JCVersionHelper.GetExeVersion());
                                        JCMsgBox.ShowError(mes);
                                    }
                                    else
                                        JCMsgBox.ShowError(BUIStrings.ErrTransactionUnavailable);
                                }
                                else
                                {
                                    if (Singleton<JCServices.Preferences>.Instance.ExpertMode)
                                    {
                                        var mes = string.Format(BUIStrings.ErrTransactionUnavailableForException, subTrans.Id, JCVersionHelper.GetExeVersion());
                                        JCMsgBox.ShowError(mes);
                                    }
                                    else
                                        JCMsgBox.ShowError(BUIStrings.ErrTransactionUnavailable);
                                }
                            }
                            else
                            {

                                // This path covers every other reason the report could not be
                                // built, such as a transaction that is not a ClientTransaction or
                                // has no invoice.
                                if (Singleton<JCServices.Preferences>.Instance.ExpertMode)
                                {
                                    var mes = string.Format(BUIStrings.ErrTransactionUnavailableForException, subTrans.Id, JCVersionHelper.GetExeVersion());
                                    JCMsgBox.ShowError(mes);
                                }
                                else
                                    JCMsgBox.ShowError(BUIStrings.ErrTransactionUnavailable);
                            }
                        

                    }
                    break;
                case SubLedgerTransactionType.Credit:
                    var creditNoteView = new ClientCreditNoteEditView(new ClientCreditNoteModel(subTrans), null, true, context);
                    creditNoteView.ShowDialog();
                    break;
                case SubLedgerTransactionType.Interest:
                    // The as-cast hands null to the interest model when the transaction is not a
                    // ClientTransaction.
                    var interestEdit = new InterestInvoiceEditView(new InterestInvoiceModel(subTrans as ClientTransaction), true, context);
                    interestEdit.ShowDialog();
                    break;
                case SubLedgerTransactionType.NSF:
                    var check = new NSFCheckView(new NSFCheckModel(subTrans), context);
                    check.ShowDialog();
                    break;
                case SubLedgerTransactionType.Radiation:
                    var radiation = new ClientRadiationEditView(new ClientRadiationModel(subTrans), null, true, context);
                    radiation.ShowDialog();
                    break;
                case SubLedgerTransactionType.Payment:
                    var payment = new ClientPaymentEditView(new ClientPaymentModel(subTrans), null, true, context);
                    payment.ShowDialog();
                    break;
                case SubLedgerTransactionType.Refund:
                    var refund = new ClientRefundEditView(new ClientRefundModel(subTrans), null, true, context);
                    refund.ShowDialog();
                    break;
                case SubLedgerTransactionType.Provision:
                    var provision = new ProvisionEditView(new ProvisionModel(subTrans), null, true, context);
                    provision.ShowDialog();
                    break;
                case SubLedgerTransactionType.InvoiceAccounting:
                    var invoiceAccounting = new ClientInvoiceAccountingView(new ClientInvoiceAccountingModel(subTrans), true, context);
                    invoiceAccounting.ShowDialog();
                    break;
                case SubLedgerTransactionType.TrustAdvance:
                    var deposit = new TrustDepositEditView(new TrustDepositModel(subTrans as TrustTransaction), context);
                    deposit.ShowDialog();
                    break;
                case SubLedgerTransactionType.TrustWithdraw:
                    // A withdrawal that belongs to a main transaction (MainTransactionId not zero)
                    // is edited through that main transaction. If the main one cannot be loaded as
                    // a TrustTransaction, nothing opens.
                    if (subTrans is TrustTransaction)
                    {
                        var main = subTrans as TrustTransaction;

                        if (main.MainTransactionId != 0)
                            main = Singleton<SubLedgerTransactionCreator>.Instance.Create(main.MainTransactionId, context) as TrustTransaction;

                        if (main != null)
                        {
                            var withdraw = new TrustWithdrawEditView(new TrustWithdrawModel(main), context);
                            withdraw.ShowDialog();
                        }
                    }
                    break;
                case SubLedgerTransactionType.SupplierPayment:
                    var supplierPayment = new SupplierPaymentEditView(new SupplierPaymentModel(subTrans), context);
                    supplierPayment.ShowDialog();
                    break;
                case SubLedgerTransactionType.SupplierRefund:
                    var supplierRefund = new SupplierRefundEditView(new SupplierRefundModel(subTrans), context);
                    supplierRefund.ShowDialog();
                    break;
                case SubLedgerTransactionType.SupplierPurchase:
                    // Supplier purchases open in the editable view only when they carry a GL
                    // transaction reference.
                    if (subTrans.GLTransactionRef != null)
                    {
                        var supplier = new SupplierPurchaseView(new SupplierPurchaseModel(subTrans, true), context);
                        supplier.ShowDialog();
                    }
                    else
                    {
                        // Without a GL transaction reference, the Brasil client type gets a
                        // business-transaction report. It is opened with Show, so this call does
                        // not wait for it to close. Every other client type gets the unavailable
                        // error.
                        if (context.Parameters.ClientType == ClientType.Brasil)
                        {
                            var order = new GeschaftsvorfallReportView(GeschaftsvorfallReportView.GeschaftsvorfallModus.SubLedgerTransaction, subTrans.Id);
                            order.Show();
                        }
                        else
                        {
                            if (Singleton<JCServices.Preferences>.Instance.ExpertMode)
                            {
                                var mes = string.Format(BUIStrings.ErrTransactionUnavailableForException, subTrans.Id, JCVersionHelper.GetExeVersion());
                                JCMsgBox.ShowError(mes);
                            }
                            else
                                JCMsgBox.ShowError(BUIStrings.ErrTransactionUnavailable);
                        }
                    }
                    break;
                case SubLedgerTransactionType.SupplierCredit:
                    // Same rule as for supplier purchases: the editable credit view needs a GL
                    // transaction reference, and otherwise the report or error fallback is used.
                    if (subTrans.GLTransactionRef != null)
                    {
                        var supplier = new SupplierCreditView(new SupplierCreditModel(subTrans, true), context);
                        supplier.ShowDialog();
                    }
                    else
                    {
                        if (context.Parameters.ClientType == ClientType.Brasil)
                        {
                            var order = new GeschaftsvorfallReportView(GeschaftsvorfallReportView.GeschaftsvorfallModus.SubLedgerTransaction, subTrans.Id);
                            order.Show();
                        }
                        else
                        {
                            if (Singleton<JCServices.Preferences>.Instance.ExpertMode)
                            {
                                var mes = string.Format(BUIStrings.ErrTransactionUnavailableForException, subTrans.Id, JCVersionHelper.GetExeVersion());
                                JCMsgBox.ShowError(mes);
                            }
                            else
                                JCMsgBox.ShowError(BUIStrings.ErrTransactionUnavailable);
                        }
                    }
                    break;
            }

            // Reached after every case, and after a default with no match, so the transaction's
            // data is refreshed once the dialog closes.
            subTrans.Refresh();
        }
        

        /// <summary>
        /// Opens the GL account editor modally for the given id. Nothing is shown when read access
        /// on the GL account feature is missing or when the account cannot be created.
        /// </summary>
        public static void EditGLAccount(int accountId, Context context)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerGLAccountFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }

            var account = Singleton<GLAccountCreator>.Instance.Create(accountId, context);
            if (account != null)
            {
                var glAccountEdit = new GLAccountEditView(new GLAccountModel(account), context);
                glAccountEdit.ShowDialog();
                // Runs only after the modal dialog has returned, so the view's model is cleared
                // only once editing is done.
                glAccountEdit.Model = null;
            }
        }

        /// <summary>
        /// SelectedBank is the id of the GL account whose check print template decides the layout.
        /// When the check has no number yet, the user must first complete it in the check editor
        /// and tick print. Cancelling, or leaving print unticked, stops without printing.
        /// </summary>
        public static void PrintSupplierPaymentCheck(CheckInfo check, SubLedgerTransaction transaction, int SelectedBank, Context context)
        {
            if (check == null)
                return;

            if (string.IsNullOrEmpty(check.Number))
            {
                // The editor model is built from the CheckInfo held in the transaction's metadata,
                // not from the check argument passed in.
                var model = new CheckModel(transaction, transaction.MetaDataCollection.GetMetaData<CheckInfo>(), context);
                var view = new CheckEditView(model);

                if (!view.ShowDialog())
                    return;

                if (!model.PrintChecked)
                    return;
            }

            // The report is created for the transaction id. The default template stays in use
            // unless the bank account supplies a usable one below.
            var doc = new CheckPrintReport(context, transaction.Id);
            var GLAccount = Singleton<GLAccountCreator>.Instance.Create(SelectedBank, context);
            if (GLAccount != null && GLAccount.CheckPrintTemplate != null && GLAccount.CheckPrintTemplate.Definition != null)
            {
                var checkPrintModelDef = GLAccount.CheckPrintTemplate.Definition as CheckPrintModelDef;
                // A custom layout is applied only when the template definition is a
                // CheckPrintModelDef with a positive ReportTemplateId. The template file is then
                // looked up under the server's report-model folder, using the stored file name.
                if (checkPrintModelDef != null && checkPrintModelDef.ReportTemplateId > 0)
                {
                    doc.CheckPrintModelDef = checkPrintModelDef;
                    var reportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(checkPrintModelDef.ReportTemplateId, context);
                    if (reportTemplate != null)
                        doc.TemplateFileName = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele) + "\\" + reportTemplate.Filename;
                }
            }

            JCReportingHelper.Show(doc);
        }

        /// <summary>
        /// Silently ignores a non-positive id or a null context. A transaction that cannot be
        /// loaded, or that has no postings, is reported as unavailable instead of being opened.
        /// </summary>
        public static void EditGLTransaction(int transactionId, Context context)
        {
            if (transactionId <= 0 || context == null)
                return;

            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MainFinanceTab, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }

            var transaction = Singleton<GLTransactionCreator>.Instance.Create(transactionId, context);
            if (transaction != null && transaction.Postings.Any())
            {
                var transactionEditView = new GLTransactionEditView(new TransactionModel(transaction), context);
                transactionEditView.ShowDialog();
                transactionEditView.Model = null;
            }
            else
                JCMsgBox.ShowError(BUIStrings.ErrTransactionUnavailable);
        }

        /// <summary>
        /// Returns false only when the client is null or has no client business object. It returns
        /// true without any UI when a tax group classification is selected and the responsible
        /// person is an employee. Otherwise it shows the tax group prompt and returns true whatever
        /// the user did in it.
        /// </summary>
        public static bool VerifyClientTaxGroupAndActiveERC(Actor client)
        {
            if (client == null) return false;
            var clientBo = BTActor.GetClientBO(client);
            if (clientBo == null) return false;

            var view = new ClientModel(clientBo, client);
            if (view.TaxGroupClassificationSelected != null && view.ResponsibleIsEmployee) return true;


            // The client editor is reused as a host for the tax group selection control, titled as
            // a warning. CanCloseParentWindow lets that embedded control close the dialog.
            var clientEdit = new ClientEditView(view)
            {
                ContainerManager =
                {
                    CanCloseParentWindow = true
                }
            };
            clientEdit.ControlView = new TaxGroupTypeSelectControl()
            {
                DataContext = clientEdit
            };
            clientEdit.Title = UIStrings.Warning;

            clientEdit.ShowDialog();

            return true;
        }

        /// <summary>
        /// Return a ToggleButton that sets .SummaryToday of <paramref name="model"/> passed in param to true or false
        /// </summary>
        public static FrameworkElement GetBalanceTodayCommandButton(FinancialSummaryModel model)
        {
            var toggleButton = new ToggleButton();
            // Two-way binding with PropertyChanged writes each toggle straight to the model's
            // SummaryToday. The binding has no explicit source, so it resolves against the
            // DataContext set further down.
            var thisIsTodayBinding = new Binding(nameof(FinancialSummaryModel.SummaryToday))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            toggleButton.SetBinding(ToggleButton.IsCheckedProperty, thisIsTodayBinding);

            // Only the matter summary model ties the button's visibility to IsExpanded, so the
            // button is hidden while that summary is collapsed. For every other model type the
            // button stays visible.
            if (model is MatterFinancialSummaryModel)
            {
                var isExpandedBinding = new Binding(nameof(FinancialSummaryModel.IsExpanded))
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new JCBooleanToVisibilityConverter()
                };
                toggleButton.SetBinding(UIElement.VisibilityProperty, isExpandedBinding);
            }


            // The style comes from the shared core resource dictionary. The transparent background
            // is set afterwards as a local value, so it takes precedence over whatever background
            // the style sets.
            toggleButton.SetValue(FrameworkElement.StyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["BalanceTodayToggleButton"] as Style);
            toggleButton.SetValue(System.Windows.Controls.Control.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
            toggleButton.SetValue(FrameworkElement.ToolTipProperty, BUIStrings.BalanceToday);
            toggleButton.DataContext = model;

            return toggleButton;
        }

        /// <summary>
        /// Keeps at most one balance-today entry in the toolbar collection. An existing one is
        /// replaced in place, keeping its position; if there is none, the new item is appended at
        /// the end.
        /// </summary>
        public static void AddOrReplaceBalanceTodayCommandButton(Collection<IJCExecutableItem> toolbarItems,
            JCStandardToolbarItemModel newToolbarItem)
        {
            // The existing button is recognised by its control's style targeting ToggleButton.
            // That means the first standard toolbar item with any ToggleButton-targeted style is
            // the one replaced. Items whose control or style is null are skipped.
            var alreadyExistingBalanceButton = toolbarItems
                .OfType<JCStandardToolbarItemModel>()
                .FirstOrDefault(x =>
                    x.ToolBarItemControl?.Style != null &&
                    x.ToolBarItemControl.Style.TargetType == typeof(ToggleButton));

            if (alreadyExistingBalanceButton != null)
            {
                var indexOf = toolbarItems.IndexOf(alreadyExistingBalanceButton);
                toolbarItems[indexOf] = newToolbarItem;
            }
            else
                toolbarItems.Add(newToolbarItem);
        }
    }
    #endregion
}
