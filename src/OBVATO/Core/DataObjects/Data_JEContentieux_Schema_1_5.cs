/*
 * Migrates the data_je_contentieux schema to version 1.5, declaring 1.4 as its parent and the
 * corporate 1.11 and matter 1.8 schemas as dependencies. GetDataAccessInstance supplies this
 * version's data-access object. Migrate runs the base migration first, then builds one
 * migration-mode context that every later step shares. With it, Migrate adds a supplier matter
 * type and three intervenor roles, relabels three existing roles, sets up the email-notification
 * activity and adds six matter statuses. It stops at the first checked step that fails and returns
 * that status.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Each DataObjects schema update class has a specific version linked to that model. The increment consists
    /// of an incrementation of the revision number. 
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_5 : Schema
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Data_JEContentieux_Schema_1_5()
            : base("data_je_contentieux")
        {
            // Names the previous version this one builds on, while the two dependencies below name
            // other schemas by version.
            AddParent("Data_JEContentieux_Schema_1_4");
            AddDependency("CorporateSchema_1_11");
            AddDependency("MatterSchema_1_8");
        }

        /// <summary>
        /// OVERRIDE -
        /// Get the Data Access instance of this schema version
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Pairs this schema version with its own data-access class, built on the storage
            // passed in.
            return new DAData_JEContentieux_Schema_1_5(storage);
        }

        /// <summary>
        /// OVERRIDE -
        /// Data migration procedures to reach this schema version
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Call the base class behavior first
            var status = base.Migrate(storage, progress);
            // A failing base migration returns its status before any item below is created.
            if (status != Status.Success)
                return status;

            // Creates a context with all the required migration objects
            var tmpContext = new Context { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            // Matter-type id that the two supplier roles below are restricted to; the supplier
            // matter type created next is given the same value, 14.
            int CONTENTIEUX_TYPE_ID = 14;
            var MatterTypeClassification = BTClassification.GetClassificationDef(tmpContext, ClassificationSystemIds.MatterTypes);
            // Adds a French/English supplier entry to the matter-type classification, with an
            // empty code and null as the third argument.
            ClassificationItem supplier = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Fournisseur", "Supplier", 14, null, null, null),
                tmpContext, null, MatterTypeClassification);
            status = supplier.Save();
            if (status != Status.Success)
            {
                // The failure log identifies the item by its French label.
                Log.Error("Unable to create the MatterTypesClassification - " + supplier.Value["fr"]);
                return status;
            }
            // These matter-type items are passed as the third argument to each role creation
            // below.
            var intervenorRoleItems = MatterTypeClassification.Items;
            
            #region Création des nouveaux rôles d'intervenant utilisé par le contentieux
            // The two supplier roles are tied to the contentieux matter type only, while the
            // bill-to role gets an empty list of matter types.
            List<ClassificationItemCreatorHelper> roles = new List<ClassificationItemCreatorHelper>()
            {
                new ClassificationItemCreatorHelper("SUPPLIER", "Fournisseur", "Supplier", (int)IntervenorRoleSystemIds.Supplier, new int[]{ CONTENTIEUX_TYPE_ID },
                    null, null),
                new ClassificationItemCreatorHelper("SUPPRESP", "Fournisseur responsable", "Supplier responsible", (int)IntervenorRoleSystemIds.SupplierResponsible, new int[]{ CONTENTIEUX_TYPE_ID },
                    null, null),
                new ClassificationItemCreatorHelper("WFP", "Facturer à", "Bill to", (int)IntervenorRoleSystemIds.FacturedToPerson, new int[]{ }, null, null)
            };
            var intervenorRoleClassification = BTClassification.GetClassificationDef(tmpContext, ClassificationSystemIds.IntervenorRole);

            // Roles are saved one at a time, and a failure returns at once, so roles saved earlier
            // in the loop stay saved.
            foreach (var role in roles)
            {
                var intervenorRoleItem = Data_JEContentieux_Schema_1_0.CreateClassificationItem(role, tmpContext, intervenorRoleItems, intervenorRoleClassification);

                status = intervenorRoleItem.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to create the IntervenorRoleClassification - " + intervenorRoleItem.Value["fr"]);
                    return status;
                }
            }
            #endregion

            #region Modification des libellés de rôles d'intervenant utilisé par le contentieux
            // Relabels three existing roles, found by system id, in French and English; the
            // results of these three saves do not change the method's return value.
            var clientRespondantItem = intervenorRoleClassification.Items.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientRespondant);
            clientRespondantItem.Value["fr"] = "À l’attention de";
            clientRespondantItem.Value["en"] = "To the attention of";
            clientRespondantItem.Save();

            var clientResponsibleItem = intervenorRoleClassification.Items.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientResponsible);
            clientResponsibleItem.Value["fr"] = "Employé responsable du client";
            clientResponsibleItem.Value["en"] = "Employee responsible for the client";
            clientResponsibleItem.Save();

            var matterResponsibleItem = intervenorRoleClassification.Items.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible);
            matterResponsibleItem.Value["fr"] = "Employé responsable du dossier";
            matterResponsibleItem.Value["en"] = "Employee responsible for the matter";
            matterResponsibleItem.Save();
            #endregion

            #region Modification de l'activité Notification par courriel => courriel supprimé
            // French and English text registered below as a localisable activity-definition
            // description under the trust-accounting module.
            Dictionary<string, string> baseValue = new Dictionary<string, string>()
                {
                    { "fr", "Notification par courriel" },
                    { "en", "Email Notification" }
                };
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description",
                baseValue, tmpContext, true, ModuleSystemIds.TrustAccounting);

            // The initializer marks the notification activity as active, and a failing status ends
            // the migration here.
            status = BTActivityDefinition.CreateSystemActivityDefinition((int)ActivitySystemIds.NotifByEmail,
                tmpContext, x => { x.IsActive = true; });
            if (status != Status.Success)
                return status;
            #endregion

            #region Création ou modification du statut de dossier
            var matterStatusItems = BTClassification.GetClassificationDef(tmpContext, ClassificationSystemIds.MatterStatus);

            #region Création des nouveaux statuts
            // Six statuses with no code and no matter-type list; unlike the role loop, null is
            // passed as the third argument when each one is created.
            var items = new List<ClassificationItemCreatorHelper>()
            {
                new ClassificationItemCreatorHelper(null, "Nouveau", "New", (int)MatterStatusSystemIds.New, null, null, null),
                new ClassificationItemCreatorHelper(null, "Terminé", "Done", (int)MatterStatusSystemIds.Done, null, null, null),
                new ClassificationItemCreatorHelper(null, "Bloqué", "Blocked", (int)MatterStatusSystemIds.Blocked, null, null, null),
                new ClassificationItemCreatorHelper(null, "En attente", "Waiting", (int)MatterStatusSystemIds.Waiting, null, null, null),
                new ClassificationItemCreatorHelper(null, "En recouvrement", "Recovering", (int)MatterStatusSystemIds.Recovering, null, null, null),
                new ClassificationItemCreatorHelper(null, "En traitement", "Processing", (int)MatterStatusSystemIds.Processing, null, null, null)
            };
            // As with the roles, the first failed save is logged with its French label and
            // returned, leaving statuses saved earlier in place.
            foreach (var item in items)
            {
                var matterStatusItem = Data_JEContentieux_Schema_1_0.CreateClassificationItem(item, tmpContext, null, matterStatusItems);

                status = matterStatusItem.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to create the MatterStatusClassification - " + matterStatusItem.Value["fr"]);
                    return status;
                }
            }
            #endregion
            #endregion

            // Every checked step has succeeded by this point, so the value returned here is
            // Success.
            return status;
        }

        /// <summary>
        /// Creates the named logger on first use and reuses the same instance afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_5");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
