/*
 * Migration step that reshapes title-and-function classifications and related corporate data. It
 * adds child item 7003 under the title with system id 7, and child item 6004 under the title with
 * system id 6. It deletes that second title's children 6002 and 6003 when present. It links the
 * system-id-7 title to legal form 6 if it is not linked yet, and it sets DivisionCode to ON on
 * every Ontario legal system whose metadata lacks one. A failed creation or legal-form save ends
 * the step with its status.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_29 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_29()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_28");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_29(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context context = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            ClassificationItem partner = BTClassification.GetClassificationItemBySystemId(7, ClassificationSystemIds.TitlesAndFunctions, context);
            // Children are built through Data_JEContentieux_Schema_1_0.CreateClassificationItem
            // with the parent's Id as the helper's last argument; partner must be found, because
            // its Id, Context and Definition are read.
            Status status = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper(null, "Délégué", "Delegated", 7003, null, partner.Id), partner.Context, null, partner.Definition, true).Save();

            if (status != Status.Success)
            {
                return status;
            }

            ClassificationItem client = BTClassification.GetClassificationItemBySystemId(6, ClassificationSystemIds.TitlesAndFunctions, context);
            // The second child reuses partner's context and definition; only the parent Id, taken
            // from client, differs from the first.
            status = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper(null, "Bénéficiaire", "Beneficiary", 6004, null, client.Id), partner.Context, null, partner.Definition, true).Save();

            if (status != Status.Success)
            {
                return status;
            }

            // The children are loaded before they are searched by system id.
            client.Children.CastTo<ClassificationItemCollection>().Load();
            ClassificationItem debtor = client.Children.OfType<ClassificationItem>().FirstOrDefault(x=> x.SystemId == 6002);
            // Each of the two items is deleted only if present, so data without them passes
            // through this part unchanged.
            if (debtor != null)
            {
                debtor.Delete();
            }

            ClassificationItem creditor = client.Children.OfType<ClassificationItem>().FirstOrDefault(x => x.SystemId == 6003);
            if (creditor != null)
            {
                creditor.Delete();
            }

            LegalFormCollection legalForms = new LegalFormCollection(context);
            legalForms.Load();
            LegalForm associatePartner = legalForms.FirstOrDefault(x => x.Name.SystemId == 6);

            if (associatePartner != null)
            {
                // Titles that already link partner are left alone, so this step never adds the
                // same link twice.
                if (!associatePartner.LinkedTitles.Titles.Any(x => x.TitleId == partner.Id))
                {
                    associatePartner.LinkedTitles.Titles.Add(new LegalFormTitle() { TitleId = partner.Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                    associatePartner.NotifyPropertyChanged("LinkedTitles");

                    status = associatePartner.Save();

                    if (status != Status.Success)
                    {
                        return status;
                    }
                }
            }

            CorpoLegalSystemCollection systems = new CorpoLegalSystemCollection(context);
            // The status from the earlier saves is overwritten here. The method returns the load
            // status, since a failed legal form save has already returned.
            status = systems.Load();

            foreach (CorpoLegalSystem item in systems)
            {
                // IsOntario decides from the system id, and only blank or whitespace division
                // codes are filled, so existing codes stay; the save results in this loop do not
                // affect the returned status.
                if (CorporateLegalSystemSystemIds.IsOntario(item.Name.SystemId) && string.IsNullOrWhiteSpace(item.Metadata.DivisionCode))
                {
                    item.Metadata.DivisionCode = "ON";
                    item.NotifyPropertyChanged("Metadata");
                    item.Save();
                }
            }

            return status;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Created on first read through Logger.GetLogger and cached for later reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_29");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
