/*
 * Builds the administration menu as a grid of tiles and holds the commands those tiles run.
 * GetDefaultControl adds each tile only when its permission or condition check passes, then
 * returns a tile control bound to this model. The command properties are created on first read and
 * cached in the private fields. The XML import command either imports a semicolon-delimited
 * payment CSV or opens the generic import window. The CSV path turns every row into a client
 * payment applied to that matter's unpaid invoices, and adds one balancing journal entry. It asks
 * for confirmation and then saves everything inside a single storage transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.CollectionExtension;
using OBVATO.Core.UI;
using OBVATO.Business.UI;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects.Buildable;
using System.Windows.Input;
using OBVATO.Core.Benchmark;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Licensing;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Globalization;


namespace OBVATO.Business.UI
{
    public class JCAdminMenuModel : JCStandardMenuView
    {
        /// <summary>
        /// Backing fields for the command properties below: each stays null until its property is
        /// first read, and the same instance is returned after that.
        /// </summary>
        private ICommand m_ImportXML;
        private ICommand m_BenchmarkCommand;
        private ICommand m_BenchmarkAccountCommand;
        private ICommand m_ImplantationCommand;
        private ICommand m_EditCourthouseCommand;

        /// <summary>
        /// The title, icon, context and container go straight to the base menu view; nothing else
        /// is set up here.
        /// </summary>
        public JCAdminMenuModel(Context context, ContainerModel container) : base(BUIStrings.AdminMenuTitle, new JCIcon("AdminIcon"), context, container, 0)
        {
           
        }

        /// <summary>
        /// Fills TilesViewItems in the order the checks run, so moving a block changes where its
        /// tile lands in the list. Most tiles need HasAccess with level 1 on one menu code. Some
        /// accept any of several codes, the opening-balances tile depends on a ledger rule, and the
        /// conflict-of-interest tile is added with no check at all.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            //Scheduling
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUExportNotifications, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCGestionsNotificationsMenuModel(base.Context, base.ContainerManager));
            }
            //MatterListing
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUMatterListing, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCGestionsListsMenuModel(base.Context, base.ContainerManager));
            }

            // Number translator
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUMatterListing, 1, base.Context))
            {
                // Gated by the same ADMMNUMatterListing code as the lists tile above, so both
                // tiles appear or are hidden together.
                base.TilesViewItems.Add(new JCGestionsIdNumberDescriptorMenuModel(base.Context, base.ContainerManager));
            }

            //Classification
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUClassification, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCClassificationAdminMenuModel(base.Context, base.ContainerManager));
            }

            //Jaltetro
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUJaltetro, 1, base.Context) || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.SECMNUJaltetroMatter, 1, base.Context))
            {
                // Either the admin code or the security-side matter code is enough to show this
                // tile.
                base.TilesViewItems.Add(new JCManageJaltetroMenuModel(base.Context, base.ContainerManager));
            }

            // Activities
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUActivity, 1, base.Context)
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUTimeTracking, 1, base.Context) 
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUBillingCategories, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCManageActivityMenuModel(base.Context, base.ContainerManager));
            }

            //Template Module
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUTemplate, 1, base.Context)
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUMacroAppVar, 1, base.Context) 
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUSequenceList, 1, base.Context)
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUSequenceMapping, 1, base.Context)
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUPaperPreferences, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCManageTemplateMenuModel(base.Context, base.ContainerManager));
            }

            // Login/User
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNULogin, 1, base.Context) 
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUProfile, 1, base.Context)
                || PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUAddressBook, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCManageLoginAccessMenuModel(base.Context, base.ContainerManager));
            }

            // InfoBureau
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUInformationBureaux, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCInfoBureauMenuModel(base.Context, base.ContainerManager));
            }

            // Stenography
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.SECMNUViewStenography, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCStenographyMenuModel(base.Context, base.ContainerManager));
            }

            //Account Implementation
            if (BTGL.AllowEditOpeningTransactions(base.Context)) {
                // Shown according to the ledger rule, not a menu permission; ImplantationCommand
                // checks the same rule again when clicked.
                base.TilesViewItems.Add(
                    new JCTileItemMenuModel(BUIStrings.OpeningBalances, base.Context, base.ContainerManager)
                    {
                        Icon = new JCIcon("DollarIcon"),
                        DoCommand = ImplantationCommand
                    });
            }

            //Fiscal Eoy/Monthly
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUCloseFiscalPeriod, 1, base.Context))
            {
                base.TilesViewItems.Add(new JCCloseFiscalPeriodMenuModel(base.Context, base.ContainerManager));
            }

            //MesuroAdmin
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUMesuroMaitre, 1, base.Context))
            {
                // Opens the benchmark account dialog, which is given BenchmarkCommand to run the
                // upload.
                base.TilesViewItems.Add(
                    new JCTileItemMenuModel("MesuroMaître", base.Context, base.ContainerManager)
                    {
                        Icon = new JCIcon("MesuroMaitreIcon"),
                        DoCommand = BenchmarkAccountCommand
                    });
            }

            // Conflict Menu
            base.TilesViewItems.Add(new JCConflictOfInterestMenuModel(base.Context, base.ContainerManager));

            //Google Calendar
            if (Core.GoogleCalendar.GoogleCalendarModule.GetGoogleCalendarModule(base.Context) != null
                && PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUGoogleCalendarPerUser, 1, base.Context))
            {
                // Needs both a configured Google Calendar module for this context and the per-user
                // permission.
                base.TilesViewItems.Add(new JCGoogleCalendarAdminMenuModel(base.Context, base.ContainerManager));
            }

            //Import XML
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUImportXML, 1, base.Context))
            {            
                base.TilesViewItems.Add(
                    new JCTileItemMenuModel(UIStrings.ImportXMLTitle, base.Context, base.ContainerManager)
                    {
                        Icon = new JCIcon("ImportXMLIcon"),
                        DoCommand = ImportXML
                    });
            }

            //Courthouse
            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUCourthouse, 1, base.Context))
            {
                base.TilesViewItems.Add(
                    new JCTileItemMenuModel(BUIStrings.AdminCourthouse, base.Context, base.ContainerManager)
                    {
                        Icon = new JCIcon("ManageCourthouseIcon"),
                        DoCommand = EditCourthouseCommand
                    });
            }

            if (PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.SECMNUCanView_60, 1, base.Context))
            {
                // A single SECMNUCanView_60 check adds all three CRM tiles at once.
                base.TilesViewItems.Add(new OBVATO.CRM.UI.JCForfaitAdminMenuModel(base.Context, base.ContainerManager));
                base.TilesViewItems.Add(new OBVATO.CRM.UI.JCForfaitMenuModel(base.Context, base.ContainerManager));
                base.TilesViewItems.Add(new OBVATO.CRM.UI.JCPlanIntervBatchMenuModel(base.Context, base.ContainerManager));
            }

            if(PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.SECMNUCanView_110, 1, base.Context))
            {
                // The wrapper receives the tile list itself and adds its own entries to it.
                CRM.UI.InHouseWrapper.InitAdminMenuModel(base.TilesViewItems, base.Context, base.ContainerManager);
            }

            // Binding the control to this model gives it access to TilesViewItems and to the
            // command properties set on the tiles.
            JCTilesControl desktop = new JCTilesControl
            {
                DataContext = this
            };

            return desktop;
        }

        #region Import XML
        /// <summary>
        /// Lazily created command with no can-execute predicate; the permission is checked inside
        /// ExecuteImportXML instead.
        /// </summary>
        public ICommand ImportXML
        {
            get
            {
                if (m_ImportXML == null)
                {
                    m_ImportXML = new RelayCommand((x) => ExecuteImportXML());
                }

                return m_ImportXML;
            }
        }

        /// <summary>
        /// Checks the permission again at run time, then lets the user pick a file. A .csv file
        /// whose first header column is "Lot" goes to ImportCsvPPa. Every other existing file,
        /// including CSVs with other headers, opens the generic import collection window. A
        /// cancelled dialog or a missing file does nothing. Any exception that escapes is reported
        /// as a failed import.
        /// </summary>
        private void ExecuteImportXML()
        {
            if (!PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUImportXML, 1, base.Context))
            {
                JCMsgBox.ShowError(LicensingStrings.Txt_UnauthorisedModule);
                return;
            }
            try
            {
                OpenFileDialog fileReader = new OpenFileDialog();
                fileReader.CheckPathExists = true;
                fileReader.ValidateNames = true;
                fileReader.Title = UIStrings.ImportXMLTitle;

                if (fileReader.ShowDialog() == true)
                {
                    if (File.Exists(fileReader.FileName))
                    {
                        bool isValideImportForm = false;
                        if (Path.GetExtension(fileReader.FileName).Equals(".csv", StringComparison.OrdinalIgnoreCase))
                        {
                            // The file is read with ';' as the column separator, and the reader is
                            // disposed once the CSV import returns.
                            using (CsvReader reader = new CsvReader(fileReader.FileName, true, ';'))
                            {
                                reader.ReadHeader();


                                // For example, a file named "pay.CSV" with a header starting
                                // "lot;Date;..." matches, because both the extension and the
                                // header name are compared ignoring case. A header starting
                                // "Dossier" falls through to the generic import.
                                if (reader.Header != null && reader.Header.Count > 0 && reader.Header[0].Name.Equals("Lot", StringComparison.OrdinalIgnoreCase))
                                {
                                    isValideImportForm = true;
                                    ImportCsvPPa(reader);
                                }
                            }
                        }

                        // Reached for non-CSV files and for CSVs without the "Lot" first column.
                        if (!isValideImportForm)
                        {
                            JCImportCollectionModel importModel = new JCImportCollectionModel(fileReader.FileName);
                            importModel.InitializeAsync();
                            importModel.ContainerManager.ShowModal(new JCEmptyWindow(), UIStrings.ImportXMLTitle, importModel.ControlView, importModel);
                        }

                    }
                }
            }
            catch (System.Exception)
            {
                JCMsgBox.ShowError(UIStrings.txtImportFailed);
            }

        }
        #endregion Import XML

        #region Benchmark
        public ICommand BenchmarkCommand
        {
            get
            {
                if (m_BenchmarkCommand == null)
                {
                    // The command is enabled only while the user holds the MesuroMaitre
                    // permission.
                    m_BenchmarkCommand = new RelayCommand((x) => ExecuteBenchmark(), (x) => CanExecuteBenchmarkCommand(x));
                }

                return m_BenchmarkCommand;
            }
        }

        /// <summary>
        /// Asks for a limit date, defaulting to now, and does nothing if the dialog is cancelled.
        /// The module's date and progress are set before the progress starts. The upload runs on a
        /// background task launched by OnStartAction. The continuation ends the progress once the
        /// task finishes, whether it completed or threw. The catch here covers only the dialog and
        /// the setup steps.
        /// </summary>
        private void ExecuteBenchmark()
        {
            try
            {
                DateTime limitdate = DateTime.Now;
                if (JCAskDateDialog.AskDate("Test benchmark", "date limite", ref limitdate))
                {
                    JCProgressModel m_Progress = new JCProgressModel(new global::OBVATO.Core.Types.JCProgress());
                    BenchmarkModule module = BenchmarkModule.GetModule(this.Context);
                    module.LimitDate = limitdate;
                     


                    module.Progress = m_Progress.Progress;
                    m_Progress.Title = "Test benchmark";
                    m_Progress.Progress.Description = UIStrings.Initialization;

                    // Assigned before Start so the upload begins as part of starting the progress
                    // model.
                    m_Progress.OnStartAction = () =>
                    {
                        Task.Factory.StartNew(() =>
                            {
                                module.UploadNewBenchmark(this.Context);
                            }).ContinueWith(x =>
                                 m_Progress.End());
                    };

                    m_Progress.Start();

                }
            }
            catch (Exception exce)
            {
                JCMsgBox.ShowError(exce.Message);
            }

        }

        private bool CanExecuteBenchmarkCommand(object parameter)
        {
            return PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.ADMMNUMesuroMaitre, 1, base.Context);
        }
         #endregion Benchmark

        #region Benchmark Account
        public ICommand BenchmarkAccountCommand
        {
            get
            {
                if (m_BenchmarkAccountCommand == null)
                {
                    m_BenchmarkAccountCommand = new RelayCommand((x) => ExecuteGetBenchmarkAccount());
                }

                return m_BenchmarkAccountCommand;
            }
        }

        /// <summary>
        /// Opens a modal account dialog and hands it BenchmarkCommand, so an upload started from
        /// the dialog goes through the permission-gated command.
        /// </summary>
        private void ExecuteGetBenchmarkAccount()
        {
            BenchmarkAccountView editor = new BenchmarkAccountView(new BenchmarkAccountModel(this.Context));
            editor.PushCommand = this.BenchmarkCommand;
            editor.ShowDialog();
        }
        #endregion Benchmark Account

        #region Implantation
        public ICommand ImplantationCommand
        {
            get
            {
                if (m_ImplantationCommand == null)
                {
                    // Its can-execute always returns true, so the real gate is the ledger check
                    // inside ExecuteImplantationCommand.
                    m_ImplantationCommand = new NamedRelayCommand("", ExecuteImplantationCommand,
                                                          CanExecuteImplantationCommand);
                }

                return m_ImplantationCommand;
            }
        }
        /// <summary>
        /// Evaluates AllowEditOpeningTransactions again at click time. If it no longer allows
        /// edits, an error is shown instead of the opening-balances editor.
        /// </summary>
        private void ExecuteImplantationCommand(object parameter)
        {
            if (BTGL.AllowEditOpeningTransactions(this.Context))
            {
                OpeningMainView editor = new OpeningMainView(this.Context);
                editor.ShowDialog();
            }
            else 
            {
                JCMsgBox.ShowError("Les écritures d'implantation ne peuvent pas être modifiées.");
            }
        }

        private bool CanExecuteImplantationCommand(object parameter)
        {
            return true;
        }
        #endregion Implantation



        /// <summary>
        /// True only when the current user code equals "JCSUPPORT" ignoring case; a null user code
        /// gives false.
        /// </summary>
        private bool AllowServiceAdmin()
        {
            return "JCSUPPORT".Equals(base.Context.CurrentUserCode, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds every transaction in memory before anything is saved, so a bad row aborts the
        /// whole batch with nothing written. Each row needs the columns Date, Montant, Lot,
        /// Description and Dossier. Afterwards a journal entry credits the gateway transfer account
        /// per info bureau and debits the main account with the total. After a Yes answer, all
        /// objects are saved in one storage transaction.
        /// </summary>
        private void ImportCsvPPa(CsvReader csv)
        {
            // Running sum of every row's amount, used later in the journal note and as the
            // journal's debit amount.
            decimal totaux = 0;

            try
            {
                List<BusinessObject> trans = new List<BusinessObject>();

                CsvRow row = null;
                
                do
                {
                    // ReadRow returns null at the end of the file, which also ends the do/while
                    // loop.
                    row = csv.ReadRow();
                    //Ignore path after a already read row
                    if (row != null)
                    {
                        ClientTransaction transaction = new ClientTransaction(Context);
                        // The date must be exactly eight digits in yyyyMMdd form; any other layout
                        // throws and aborts the import.
                        transaction.TransDate = DateTime.ParseExact(row["Date"], "yyyyMMdd", CultureInfo.InvariantCulture);
                        transaction.TransMode = Core.DataObjects.SubLedgerTransactionMode.DirectDeposit;
                        transaction.TransType = Core.DataObjects.SubLedgerTransactionType.Payment;
                        string montant = row["Montant"];
                        // Parsed with the invariant culture, so "1250.75" reads as 1250.75. A
                        // comma is taken as a thousands separator, not a decimal point.
                        transaction.TotalPayAmount = decimal.Parse(montant, CultureInfo.InvariantCulture);
                        totaux += transaction.TotalPayAmount;
                        transaction.TotalTransAmount = Decimal.Zero;
                        transaction.Taxes = null;
                        transaction.Reference = row["Lot"];
                        transaction.Description = row["Description"];

                        // The balance is the negated payment: a 1250.75 payment leaves a balance
                        // of -1250.75.
                        transaction.Balance = -transaction.TotalPayAmount;

                        MatterCollection matters = new MatterCollection(Context);

                        Core.Filter.Criteria criteria = new Core.Filter.Criteria();

                        // Both criteria must hold: the matter number equals the Dossier column,
                        // and the matter status is none, which the error message below treats as
                        // an open matter.
                        criteria.Add(new Core.Filter.Criterion(MatterEntity.Matter, MatterAttributes.Number, row["Dossier"], Core.Filter.Criterion.Operators.Equal), Core.Filter.Criteria.LogicalOperartors.AND);
                        criteria.Add(new Core.Filter.Criterion(MatterEntity.Matter, LifetimeAttributes.Status, null, Core.Filter.Criterion.Operators.IsNone), Core.Filter.Criteria.LogicalOperartors.AND);
                        matters.Load(criteria);

                        if (!matters.Any())
                        {
                            throw new Exception("Le dossier " + row["Dossier"] + " n'existe pas dans les dossier ouvert");
                        }

                        // If several matters match, the first one loaded is used.
                        transaction.MatterRef = matters.First();


                        // When the matter has no client, ActorRef stays unset.
                        Intervenor client = BTIntervenor.GetClient(transaction.MatterRef);
                        if (client != null)
                        {
                            transaction.ActorRef = client.Actor;
                        }

                        // Looks up the account with code "1010" on every row. The first row's
                        // account is also the debit side of the journal below.
                        transaction.MainAccountRef = BTGL.GetAccount("1010", Context);

                        // Unpaid invoice-type transactions for this matter only. The result is
                        // null-checked before it is used.
                        IEnumerable<SubLedgerTransaction> facture = BTSubLedgerTransaction.GetNotPaid(
                            BTSubLedgerTransaction.InvoiceTransactionTypes,
                            new[] { transaction.MatterId }, 0, Context);

                        if (facture != null)
                        {
                            // The sort key is the date as yyyyMMdd followed by the id padded to 20
                            // zeros. On the same date, ids 9 and 12 become "…0009" and "…0012", so
                            // they sort numerically rather than as "12" before "9".
                            foreach (var item in facture.OrderBy(x => x.TransDate.GetValueOrDefault().ToString("yyyyMMdd") + x.Id.ToString().PadLeft(20,'0')))
                            {
                                // Adds a zero-amount applied detail per invoice, skipping invoices
                                // already present, so that AutoApplyPayment receives one entry per
                                // unpaid invoice in date order.
                                if (!transaction.AppliedDetails.Any(x => x.AppliedToId == item.Id))
                                {
                                    AppliedDetail applicationDetail = new AppliedDetail(base.Context);
                                    applicationDetail.AppliedToRef = item;
                                    applicationDetail.Amount = decimal.Zero;
                                    applicationDetail.SourceRef = transaction;
                                    transaction.AppliedDetails.Add(applicationDetail);
                                }
                            }
                        }

                        BTSubLedgerTransaction.AutoApplyPayment(transaction);

                        // A row that fails validation throws with all its messages joined by
                        // newlines, which aborts the whole batch.
                        if (!transaction.IsValid())
                        {
                            throw new Exception("Les données ne sont pas valide : " + string.Join(Environment.NewLine, transaction.ValidationManager.GetErrorMessages()));
                        }

                        trans.Add(transaction);
                    }
                } while (row != null);


                // An empty file or a header-only file ends here with the "nothing to import"
                // error.
                if (trans.Any())
                {
                    // The first transaction supplies the batch number, journal date, reference and
                    // main account for the whole lot.
                    SubLedgerTransaction t = trans.OfType<SubLedgerTransaction>().First();

                    string lotNumber = t.Reference;

                    DateTime minDate = trans.OfType<SubLedgerTransaction>().Min(x => x.TransDate.GetValueOrDefault(DateTime.Today));
                    DateTime maxDate = trans.OfType<SubLedgerTransaction>().Max(x => x.TransDate.GetValueOrDefault(DateTime.Today));

                    string confirmMsg = "Désirez-vous réellement importer les {0} transaction(s) du lot {1}";
                    confirmMsg = string.Format(confirmMsg, trans.Count(), lotNumber);
                    confirmMsg += Environment.NewLine + "En date du " + minDate.ToString(Context.ApplicationSettings.DateFormat);

                    // A single date is shown when every row shares it; otherwise the message shows
                    // the range from the earliest to the latest date.
                    if (minDate != maxDate)
                    {
                        confirmMsg += " - " + maxDate.ToString(Context.ApplicationSettings.DateFormat);
                    }

                    // The answer is stored here but only used at the save step. The journal below
                    // is still built and validated when the user answers No.
                    bool result = JCMsgBox.ShowYesNo(confirmMsg) == MessageBoxResult.Yes;


                    //Ecriture de virement
                    GLTransaction gl = new GLTransaction(Context);
                    gl.TransType = GLTransactionType.GL_Journal;
                    gl.TransDate = t.TransDate;
                    gl.Description = lotNumber + " - Retraits préautorisés par retraits directs";
                    gl.Notes.Add(new Note(Context) { Value = lotNumber + " / " + trans.Count.ToString() + " trx / total " + totaux.ToString("0.00"), Date = DateTime.Today });
                    gl.Reference = t.Reference;

                    // One credit per distinct info bureau of the matters. For example, rows of 100
                    // and 50 for bureau A and 30 for bureau B give credits of 150 and 30, and the
                    // debit below is 180.
                    foreach (var item in trans.OfType<SubLedgerTransaction>().GroupBy(x => x.MatterRef.InfoBureauId))
                    {
                        decimal balance = item.Sum(x => x.TotalPayAmount);
                        gl.ApplyAmount(SystemAccounts.PaymentGateWayTransfer, item.Key, Math.Abs(balance), OBVATO.Core.DataObjects.GLBalanceKind.Credit);
                    }

                    // The debit uses the absolute batch total, so it matches the sum of the
                    // credits when all amounts share the same sign.
                    gl.ApplyAmount(t.MainAccountRef, Math.Abs(totaux), Core.DataObjects.GLBalanceKind.Debit);

                    if (!gl.IsValid())
                    {
                        throw new Exception("Les données ne sont pas valide : " + string.Join(Environment.NewLine, gl.ValidationManager.GetErrorMessages()));
                    }

                    // The journal is appended last, so it is saved after every client transaction.
                    trans.Add(gl);

                    if (result)
                    {
                        // Saves in list order and stops at the first status other than Valid,
                        // returning it. Only an overall Valid result is reported as success.
                        if (Context.Storage.Transaction(() =>
                        {
                            foreach (var y in trans)
                            {
                                Status save = y.Save();
                                if (save != Status.Valid)
                                {
                                    return save;
                                }
                            }

                            return Status.Valid;
                        }) == Status.Valid)
                        {
                            JCMsgBox.ShowInfo("Importation terminé avec succès");
                        }
                        else
                        {
                            JCMsgBox.ShowError("Une erreur est survenue lors de la sauvegarde des transactions");
                        }
                    }
                }
                else
                {
                    JCMsgBox.ShowError("Aucune transaction a importer");
                }
            }
            catch (Exception exc)
            {
                // Any parse, lookup or validation error raised before saving is shown with its
                // message. Since saving happens only after confirmation, such errors leave nothing
                // stored.
                JCMsgBox.ShowError("Une erreur est survenue lors de la lecture du fichier" + Environment.NewLine + exc.Message);
            }

            return;
        }

        #region Edit Courthouse
        /// <summary>
        /// Lazily created command with no can-execute predicate and no permission check of its own;
        /// only the tile's visibility is gated.
        /// </summary>
        public ICommand EditCourthouseCommand
        {
            get
            {
                if (m_EditCourthouseCommand == null)
                {
                    m_EditCourthouseCommand = new RelayCommand((x) => ExecuteEditCourthouse());
                }

                return m_EditCourthouseCommand;
            }
        }

        /// <summary>
        /// Opens the courthouse editor as a modal dialog for the current context.
        /// </summary>
        private void ExecuteEditCourthouse()
        {
            ManageCourthousesView editor = new ManageCourthousesView(this.Context);
            editor.ShowDialog();
        }
        #endregion Edit Courthouse
    }
}
