/*
 * Drives the three-step account statement wizard: parameters, then matter selection, then report
 * preview and save. The shared parameters are created lazily with today's date and a default
 * template. Changes to their StatementDate or DaysToConsiderBefore null the cached matter list, so
 * it is rebuilt on the next read. The matter list is built from the source ids and filtered by
 * days since each matter's last notice. Each matter is paired with either the shared parameters
 * or, when there are several matters, a per-matter copy carrying that matter's default template.
 * Leaving the report step runs the save sequence over that same cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Financial;
using OBVATO.Utilities.Serialization;
using OBVATO.Classes;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Cette classe contient les données de l'assistant.
    /// </summary>
    public class AccountStatementWizardModel : WizardBaseModel
    {
        /// <summary>
        /// Step indexes, in the order InitializeSteps adds the steps.
        /// </summary>
        public const int c_StepParam = 0;
        public const int c_StepMatters = 1;
        public const int c_StepReport = 2;

        /// <summary>
        /// Fixed activity definition id, looked up when the statement activity is recorded on a
        /// matter.
        /// </summary>
        private const int c_DebtNoticeActivityDefinitionId = 25;

        /// <summary>
        /// Set by ExecuteNext when a step is refused, and cleared when read through GetErrorMsg.
        /// </summary>
        private string m_Error = "";

        private Context m_Context;
        private int[] m_SrcMatterIds;
        private int m_SrcActorId; //utilisé si relevé connexe a certains dossier

        private AccountStatementParametersStepModel m_ParametersData;
        private List<AccountStatementMatterModel> m_AvailablesMatters;
        private List<ReportTemplate> m_ReportTemplates;

        private Logger m_logger;

        public AccountStatementWizardModel(Context context, int[] matterIds, int actorId = 0)
        {
            m_Context = context;
            SrcMatterIds = matterIds;
            SrcActorId = actorId;
        }


        public override bool ExecuteNext()
        {
            switch (CurrentStepIndex)
            {
                case c_StepParam:
                    // Reading AvailablesMatters here builds the list if needed, so the matter step
                    // opens with it already loaded.
                    if (AvailablesMatters.Count == 0)
                    {
                        m_Error = ModelStrings.AccountStatementNoMatterAvailable;
                        return false;
                    }
                    break;
                case c_StepMatters:
                    // ReportTemplates stays null when the template has no usable documents, and
                    // that blocks the move to the report step.
                    if (ReportTemplates == null || ReportTemplates.Any() == false)
                    {
                        m_Error = ModelStrings.AccountStatementTemplateReportNotFound;
                        return false;
                    }
                    break;
                case c_StepReport:
                    // Runs before the base advance. The save sequence only logs its failures, so
                    // the wizard still moves on.
                    ExecuteSaveStep();
                    break;
            }

            // Reached only when the step's check passed; refused cases have already returned false
            // with m_Error set.
            base.ExecuteNext();

            return true;
        }

        public void ExecuteSaveStep()
        {
            // All three steps iterate the same cached AvailablesMatters list. The matters updated
            // are therefore the ones listed in the matter step, even though their notice dates
            // change first.
            SaveLastAccountStatementNotice();
            GenerateInterestInvoice();
            GenerateAccountStatementActivity();
        }

        public override bool CanExecuteNext()
        {
            if (CurrentStepIndex == c_StepMatters && AvailablesMatters.Count == 0) //pas possible d'aller au document s'il n'y a pas de matière sélectionné
            {
                return false;
            }
            else if (CurrentStepIndex == c_StepParam && ParametersData.TemplateModelRef == null) //pas possible d'aller aux dossiers s'il n'y a pas de template sélectionné
            {
                return false;
            }
            return true;
        }
        public override bool CanExecutePrevious()
        {
            return false; //Il n'est pas possible si on génère la facture d'intérêts de revenir en arrière 
        }

        public override bool ExecuteFinish()
        {
            // Finishing is accepted only from the parameter step and refused from every other
            // step.
            if (CurrentStepIndex == c_StepParam)
            {
                return true;
            }
            return false;
        }

        public override bool CanExecuteFinish()
        {
            return CurrentStepIndex > c_StepParam;
        }

        public override bool CanNavigateTo(int stepIndex)
        {
            // Only steps up to the current one are reachable, so navigation can go back but never
            // skip ahead.
            return base.CanNavigateTo(stepIndex) && stepIndex <= CurrentStepIndex;
        }
        public override void NavigateTo(int stepIndex)
        {
            // Returning to the parameters drops the matter list, so it is rebuilt from the
            // possibly changed parameters.
            if (stepIndex == c_StepParam) AvailablesMatters = null;
            base.NavigateTo(stepIndex);
        }

        public string GetErrorMsg(int errorLevel = 0)
        {
            // Returns the pending message once and resets it, so a second call yields an empty
            // string.
            var msg = m_Error;
            m_Error = "";
            return msg;
        }

        public List<Actor> GetClients()
        {
            // Matters without a client are skipped, and a client shared by several matters appears
            // once, keyed by actor id.
            return this.AvailablesMatters.Where(x => x.ClientActor != null).Select(x => x.ClientActor).DistinctBy(x => x.Id).ToList();
        }

        public List<Matter> GetMattersByClient(Actor actor)
        {
            return this.AvailablesMatters.Where(x => x.ClientActor != null && x.ClientActor.Id == actor.Id).Select(x => x.GetMatter()).ToList();
        }

        #region Public Properties

        public Context Context
        {
            get
            {
                return m_Context;
            }
        }

        public int[] SrcMatterIds
        {
            get { return m_SrcMatterIds; }
            set
            {
                var current = m_SrcMatterIds;
                var newValue = value;
                if (current != newValue)
                {
                    m_SrcMatterIds = value;
                    NotifyPropertyChanged("SrcMatterIds");
                }
            }
        }

        public int SrcActorId
        {
            get { return m_SrcActorId; }
            set
            {
                var current = m_SrcActorId;
                var newValue = value;
                if (current != newValue)
                {
                    m_SrcActorId = value;
                    NotifyPropertyChanged("SrcActorId");
                }
            }
        }

        public AccountStatementParametersStepModel ParametersData
        {
            get
            {
                // Created lazily with today's date and the default template for all source
                // matters. The handler is attached after those assignments, so their notifications
                // do not reset the matter list.
                if (m_ParametersData == null)
                {
                    m_ParametersData = new AccountStatementParametersStepModel(Context);
                    m_ParametersData.StatementDate = DateTime.Today; //Date du jour
                    var template = BTAccountStatement.GetDefaultStatementTemplate(SrcMatterIds, Context);
                    if (template != null) m_ParametersData.TemplateId = template.Id;
                    m_ParametersData.PropertyChanged += m_ParametersData_PropertyChanged;
                }
                return m_ParametersData;
            }
            set
            {
                var current = m_ParametersData;
                var newValue = value;
                if (current != newValue)
                {
                    m_ParametersData = value;
                    NotifyPropertyChanged("ParametersData");
                }
            }
        }

        private AccountStatementParametersStepModel GetMatterParametersData(int matterId)
        {
            // With more than one source matter, each call builds a fresh model holding the shared
            // statement date and that matter's own default template; DaysToConsiderBefore is not
            // copied. Otherwise the shared model is returned. Example: ids {4, 9} give matter 9
            // its own template, while ids {4} give matter 4 the shared one.
            if(SrcMatterIds != null && SrcMatterIds.Length > 1)
            {
                AccountStatementParametersStepModel data = new AccountStatementParametersStepModel(Context);
                data.StatementDate = ParametersData.StatementDate;
                var template = BTAccountStatement.GetDefaultStatementTemplate(new int[] { matterId }, Context);
                if (template != null) data.TemplateId = template.Id;
                return data;
            }
            else
                return ParametersData;
        }

        public bool UseJurisZone
        {
            get
            {
                // Decided by the first source matter's metadata alone. It is false when there are
                // no ids, when that matter cannot be loaded, or when it has no parameter metadata.
                bool useJurisZone = false;
                if (SrcMatterIds != null && SrcMatterIds.Length > 0)
                {
                    Matter matterExample = Singleton<MatterCreator>.Instance.Create(SrcMatterIds[0], Context);
                    if (matterExample != null)
                    {
                        var MDMat = matterExample.MetaDataCollection.GetData<OBVATO.Core.MetaData.MatterParameterBaseMetaData>();
                        if (MDMat != null)
                        {
                            useJurisZone = MDMat.UseJurisZoneStatement;
                        }
                    }
                }
                return useJurisZone;
            }
        }

        void m_ParametersData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StatementDate" || e.PropertyName == "DaysToConsiderBefore")
            {
                // Going through the setter also notifies AvailablesMatters, so bound views re-read
                // it and trigger the rebuild.
                AvailablesMatters = null; //Flag pour déclencher recalcule
            }
        }


        public List<AccountStatementMatterModel> AvailablesMatters
        {
            get
            {
                // A null field means the list is stale, so it is rebuilt on the first read after a
                // reset.
                if (m_AvailablesMatters == null)
                    m_AvailablesMatters = LoadAccountStatementMatters();
                return m_AvailablesMatters;
            }
            set
            {
                var current = m_AvailablesMatters;
                var newValue = value;
                if (current != newValue)
                {
                    m_AvailablesMatters = value;
                    NotifyPropertyChanged("AvailablesMatters");
                }
            }
        }

        public List<ReportTemplate> ReportTemplates
        {
            get
            {
                // Built only from the shared template's documents, skipping content-base ones.
                // Once built, the list is kept for the wizard's life. While no valid document
                // exists it stays null and is retried on each read.
                if (m_ReportTemplates == null && ParametersData != null && ParametersData.TemplateModelRef != null && ParametersData.TemplateModelRef.DocumentsCollection != null)
                {
                    IEnumerable<FinancialTemplateDocumentModel> validDocuments = ParametersData.TemplateModelRef.DocumentsCollection.Where(x => !x.IsContentBase);

                    if (validDocuments != null && validDocuments.Any())
                    {
                        m_ReportTemplates = validDocuments.Select(x => Singleton<ReportTemplateCreator>.Instance.Create(x.DocumentId, Context)).ToList(); ;
                    }
                }
                return m_ReportTemplates;
            }
        }

        #endregion

        #region Methods

        protected override void InitializeSteps()
        {
            Steps.Add(new WizardStepModel(ModelStrings.AccountStatementParametersWizardTitle));
            Steps.Add(new WizardStepModel(ModelStrings.AccountStatementMattersWizardTitle));
            Steps.Add(new WizardStepModel(ModelStrings.AccountStatementVisualizationWizardTitle));
        }

        private List<AccountStatementMatterModel> LoadAccountStatementMatters()
        {
            var list = new List<AccountStatementMatterModel>();
            // Ids whose matter fails to load are dropped without any message.
            foreach (var matterId in SrcMatterIds)
            {
                var matter = Singleton<MatterCreator>.Instance.Create(matterId, Context);
                if (matter != null)
                {
                    if (!matter.LastAccountStatementNotice.HasValue || !ParametersData.DaysToConsiderBefore.HasValue) //rajouter dans list pas de date ou pas de jour
                        list.Add(new AccountStatementMatterModel(matter, GetMatterParametersData(matterId), Context));
                    else
                    {
                        // Counts whole days from the last notice to the statement date (today if
                        // unset), rounded. With DaysToConsiderBefore at 30, a notice 45 days
                        // earlier gives 45 >= 30 and the matter is kept. A notice 10 days earlier
                        // leaves it out, and a count equal to the threshold is kept.
                        Int32 numOfDays = Convert.ToInt32((ParametersData.StatementDate.GetValueOrDefault(DateTime.Today) - matter.LastAccountStatementNotice.Value).TotalDays);
                        if (numOfDays >= ParametersData.DaysToConsiderBefore.GetValueOrDefault())
                            list.Add(new AccountStatementMatterModel(matter, GetMatterParametersData(matterId), Context));
                    }
                }
            }
            return list;
        }

        private void SaveLastAccountStatementNotice()
        {
            // Each matter is reloaded rather than taken from its row model, then its notice date
            // is set to the statement date and saved. A failed save is logged and the loop goes
            // on.
            var matterIds = AvailablesMatters.Select(x => x.MatterId);
            foreach (var matterId in matterIds)
            {
                using (var logger = LoggerHelper.CreateMethodLogger(Log, "SaveLastAccountStatementNotice"))
                {

                    var matter = Singleton<MatterCreator>.Instance.Create(matterId, Context);

                    matter.LastAccountStatementNotice = ParametersData.StatementDate;

                    //* Enregistrement *
                    if (matter.Save() != Status.OK) logger.Error("Unable to save the last account statement notice in the matter with id " + matter.Id);
                }
            }
        }

        private void GenerateInterestInvoice()
        {
            foreach (var accountStatementMatter in AvailablesMatters)
            {
                // Interest is invoiced only when this matter's template charges interest and its
                // computed interest is positive. When there are several source matters, the
                // parameter model is rebuilt here for each one.
                var matterParam = GetMatterParametersData(accountStatementMatter.MatterId);
                //génération des intérêts sur facture
                if (matterParam.TemplateModelRef.ChargeInterest && accountStatementMatter.CalculatedInterest.AmountIsPositive(false))
                {
                    using (var logger = LoggerHelper.CreateMethodLogger(Log, "GenerateInterestInvoice"))
                    {
                        var trans = new ClientTransaction(Context);
                        trans.MatterRef = Singleton<MatterCreator>.Instance.Create(accountStatementMatter.MatterId, Context);

                        // The transaction uses a freshly loaded matter, and its actor is the first
                        // client intervenor of that matter.
                        var intervenorList = trans.MatterRef.GetIntervenorFromMatterBySystemId(IntervenorRoleSystemIds.ClientsRoleIds);
                        if (intervenorList.Count() != 1) logger.Error("The matter with id " + trans.MatterRef.Id + "  doesnt have a client");

                        trans.ActorRef = intervenorList.First().Actor;
                        trans.TransType = SubLedgerTransactionType.Interest;
                        // The transaction and the invoice are both dated at the shared statement
                        // date, and the invoice date reads that value directly.
                        trans.TransDate = ParametersData.StatementDate;

                        //Facture
                        var model = new InterestInvoiceModel(trans);
                        // Uses the cached interest of the row, which the activity description also
                        // reports afterwards.
                        model.Amount = accountStatementMatter.CalculatedInterest;

                        model.InvoiceDate = trans.TransDate.Value;
                        model.Description = ModelStrings.AccStatementInterestsGenerated;

                        var status = model.Save();
                        if (status != Status.OK) logger.Error("Unable to save the interest invoice from the wizard");
                    }
                }
            }
        }

        private void GenerateAccountStatementActivity()
        {
            foreach (var accountStatementMatter in AvailablesMatters)
            {
                var matterParam = GetMatterParametersData(accountStatementMatter.MatterId);
                // An activity is recorded only when the template asks for a mention. If the
                // activity definition is missing, the matter is skipped with no log entry.
                if (matterParam.TemplateModelRef.AddMentionInFinancialMatter)
                {
                    var actDef = BTActivityDefinition.GetActivityDefinition(c_DebtNoticeActivityDefinitionId, Context);
                    if (actDef != null)
                    {
                        // Uses the default "done" status when one exists, and both the start and
                        // end times are set to now.
                        var activityStatus = BTActivity.GetDefaultStatusClassification(Context, OBVATO.Classes.ActivityStatusIds.Done);

                        var activity = BTActivity.CreateActivity(accountStatementMatter.GetMatter(), Context);
                        activity.Definition = actDef;
                        if (activityStatus != null) activity.ActivityStateId = activityStatus.Id;
                        activity.StartTime = DateTime.Now;
                        activity.EndTime = DateTime.Now;
                        activity.Description = EventHelper.FusionDescription(actDef.Description.Value, Context, activity.Matter);
                        // Example: interest of 12.50 with ChargeInterest off appends the
                        // calculated-interest message, and no invoice was created for it. Zero
                        // interest appends nothing.
                        if (accountStatementMatter.CalculatedInterest.AmountIsNotZero())
                        {
                            if (matterParam.TemplateModelRef.ChargeInterest)
                            {
                                activity.Description += string.Format(ModelStrings.AccStatementChargedInterestsMsg, accountStatementMatter.CalculatedInterest.AmountToString(true));
                            }
                            else
                            {
                                activity.Description += string.Format(ModelStrings.AccStatementCalculatedInterestsMsg, accountStatementMatter.CalculatedInterest.AmountToString(true));
                            }
                        }
                       activity.Save();
                    }
                }
            }
        }
        #endregion

        #region Properties
        private Logger Log
        {
            get
            {
                // Created once, on first use, under the class's full name.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Business.Model.AccountStatementWizardModel");
                return m_logger;
            }
        }
        #endregion
    }
}
