/*
 * Migration step that adds two corporate legal forms and three corporate legal systems.
 * CreateNewDefaultCorpoLegalForms saves legal forms with name system ids 7 and 8, seeding their
 * linked titles and share operations from Data_JEContentieux_Schema_1_0. It then appends a title
 * to the legal form with system id 6. CreateDefaultCorpoLegalSystems reloads the legal forms and
 * saves legal systems 15, 16 and 17, each tied to a form found by that form's system id. Order
 * matters here, because legal system 15 looks up form 7 with First, which throws when no such form
 * is loaded. Any failed status ends the step.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_28 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_28()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_27");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_28(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context c = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            // Forms come first because the legal systems built next look them up by system id.
            Status status = CreateNewDefaultCorpoLegalForms(c);

            if (status != Status.Success)
            {
                return status;
            }
           
            return CreateDefaultCorpoLegalSystems(c);
        }

        #endregion

        #region Private methods

        private Status CreateNewDefaultCorpoLegalForms(Context context)
        {
            Status s = Status.Success;

            // Each name is a corpo_legal_form localizable string with fr, en and sys values, given
            // system id 7 and then 8.
            List<LocalizableString> toCreate = new List<LocalizableString>();

            toCreate.Add(LocalizableStringManager.Instance.CreateLocalisableString("corpo_legal_form", new Dictionary<string, string>() 
            {
                { "fr", "Syndicat de copropriété" },
                { "en", "Condominium Corporation" },
                { "sys", "CONDOMINIUM" }
            }, context, true, 7));

            toCreate.Add(LocalizableStringManager.Instance.CreateLocalisableString("corpo_legal_form", new Dictionary<string, string>()
            {
                { "fr", "Autre" },
                { "en", "Other" },
                { "sys", "OTHER" }
            }, context, true, 8));

            foreach (var item in toCreate)
            {
                LegalForm lf = new LegalForm(context);
                lf.Name = item;

                // Linked titles and share operations are seeded only for names flagged IsSystem;
                // other names keep the LegalForm defaults.
                if (item.IsSystem)
                {
                    lf.LinkedTitles = Data_JEContentieux_Schema_1_0.InitializeLinkedTitles(item, context);
                    lf.LinkedShareOperations = Data_JEContentieux_Schema_1_0.InitializeLinkedShareOperations(item);
                }

                // Forms are saved one at a time; the first failure returns at once and leaves
                // earlier forms saved.
                s =  lf.Save();

                if (s != Status.Success)
                {
                    return s;
                }
            }

            LegalFormCollection lfCollection = new LegalFormCollection(context);
            // Loaded after the saves, so the collection includes the forms just created.
            lfCollection.Load();

            // When no legal form carries system id 6, the title step is skipped and the status of
            // the last form save is returned.
            LegalForm condoCorpo = lfCollection.FirstOrDefault(x => x.Name.SystemId == 6);

            if (condoCorpo != null)
            {
                // Links the title-and-function classification with system id 7, allowing
                // functions, share transactions and moral actors; GetClassification must find it,
                // since its Id is read directly.
                condoCorpo.LinkedTitles.Titles.Add(new LegalFormTitle() 
                { 
                    TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, 7, false).Id, 
                    CanHaveFunction = true, 
                    CanHaveShareTransaction = true, 
                    CanBeAMoralActor = true 
                });

                // The list was changed in place, so LinkedTitles is flagged through
                // NotifyPropertyChanged before Save is called.
                condoCorpo.NotifyPropertyChanged("LinkedTitles");
                s = condoCorpo.Save();
            }

            return s;
        }

        private Status CreateDefaultCorpoLegalSystems(Context context)
        {
            LegalFormCollection lfCollection = new LegalFormCollection(context);
            // A failed load ends the step before any legal system is built.
            Status s = lfCollection.Load();

            if (s != Status.Success)
            {
                return s;
            }

            CorpoLegalSystem condo = new CorpoLegalSystem(context);

            // Each legal system gets a corpo_legal_system name with fr, sys and en values, an
            // empty report prefix and IsCurrent set.
            CorpoLegalSystem system = new CorpoLegalSystem(context)
            {
                Name = LocalizableStringManager.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string>
                {
                    { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Syndicat de copropriété)" },
                    { "sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Syndicat de copropriété)" },
                    { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (Condominium Corporation)" } }, 
                context, true, 15),
                ReportPrefix = "",
                IsCurrent = true
            };

            // First throws when no loaded legal form has system id 7, so the form saved by the
            // other method must already be in storage.
            system.LegalFormId = lfCollection.First(x => x.Name.SystemId == 7).Id;
            // Metadata is derived from the name's system id, 15 here, so this line must follow the
            // Name assignment.
            system.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(system.Name.SystemId);

            // Each system is saved before the next is built; a failure returns at once and leaves
            // earlier systems in place.
            s = system.Save();

            if (s != Status.Success)
            {
                return s;
            }

            CorpoLegalSystem partnershipOnt = new CorpoLegalSystem(context)
            {
                Name = LocalizableStringManager.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string>
                {
                    { "fr", "ONTARIO : Loi sur les sociétés en nom collectif (L.R.O 1990, c P.5)" },
                    { "sys", "ONTARIO : Loi sur les sociétés en nom collectif (L.R.O 1990, c P.5)" },
                    { "en", "ONTARIO : Partnerships Act (RSO 1990, c P.5)" } },
                context, true, 16),
                ReportPrefix = "",
                IsCurrent = true
            };

            // Tied to the legal form with system id 3, which this step does not create, so First
            // needs that form in storage already.
            partnershipOnt.LegalFormId = lfCollection.First(x => x.Name.SystemId == 3).Id;
            partnershipOnt.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(partnershipOnt.Name.SystemId);

            s = partnershipOnt.Save();

            if (s != Status.Success)
            {
                return s;
            }

            CorpoLegalSystem limitedPartnershipOnt = new CorpoLegalSystem(context)
            {
                Name = LocalizableStringManager.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string>
                {
                    { "fr", "ONTARIO : Loi sur les sociétés en commandite (L.R.O 1990, L.16)" },
                    { "sys", "ONTARIO : Loi sur les sociétés en commandite (L.R.O 1990, L.16)" },
                    { "en", "ONTARIO : Limited Partnership Act (RSO 190, c L.16)" } },
                context, true, 17),
                ReportPrefix = "",
                IsCurrent = true
            };

            // Likewise relies on an existing legal form with system id 4, and its metadata comes
            // from system id 17.
            limitedPartnershipOnt.LegalFormId = lfCollection.First(x => x.Name.SystemId == 4).Id;
            limitedPartnershipOnt.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(limitedPartnershipOnt.Name.SystemId);

            s = limitedPartnershipOnt.Save();

            // The status of this last save is the method's result.
            return s;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Built through Logger.GetLogger on first read and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_28");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
