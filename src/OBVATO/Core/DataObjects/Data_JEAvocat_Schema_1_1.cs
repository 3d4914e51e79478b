/*
 * Version 1_1 of the "data_je_avocat" schema adds one system activity definition, id 26, after the
 * base migration. It first creates the French and English description strings for that id and then
 * creates the definition itself. Like version 1_0, it runs under a fresh migration Context as user
 * "jcupdate".
 */
using OBVATO.Classes;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.BusinessTools.Administration;

namespace OBVATO.Core.DataObjects
{
    /// <see cref="Schema"/>
    public sealed class Data_JEAvocat_Schema_1_1 : Schema
    {
		#region Constructors and Destructors

        /// <summary>
        /// Names Data_JEAvocat_Schema_1_0 as parent under the same schema name "data_je_avocat".
        /// </summary>
        public Data_JEAvocat_Schema_1_1()
            : base("data_je_avocat")
        {
            AddParent("Data_JEAvocat_Schema_1_0");
        }

		#endregion

		#region Methods

        /// <see cref="Schema"/>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEAvocat_Schema_1_1(storage);
        }

        /// <summary>
        /// Migration du schéma.
        /// </summary>
        /// <param name="storage">Le stockage</param>
        /// <param name="progress">La progression de la migration</param>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // The base migration comes first; a non-Ok status is returned before anything is
            // created.
            Status result = base.Migrate(storage, progress);
            if(result != Status.Ok)
            {
                return result;
            }

            result = CreateSystemActivityDefs(context);
            return result;
        }

        /// <summary>
        /// Création des défnitons d'activités STA_*
        /// </summary>
        /// <param name="context">Contexte d'éxécution.</param>
        /// <returns>Le statut.</returns>
        private Status CreateSystemActivityDefs(Context context)
        {
            ClassificationItem taxGroupType = BTTax.GetAvailableTaxGroupClassification(context, null).FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            var glAccounts = new Dictionary<string, GLAccount>
            {
                    { "4250", BTGL.GetAccount("4250", context) }
            };

            // One const keeps the string's id and the definition's system id equal. Version 1_0
            // also lists 26 among the ids it retags with the steps code type.
            const int activityDefId = 26;
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description", new Dictionary<string, string>
            {
                { "fr", "Débours divers" },
                { "en", "Miscellaneous disbursements" },
            }, context, true, activityDefId, 0);

            // Id 26 starts inactive, facturable and an outlay on account 4250 with the GST/PST
            // group, the same settings as ids 12 and 16 in version 1_0.
            var systemDefs = new List<SystemActivityDef>
            {
                new SystemActivityDef(activityDefId, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                )
            };

            // The create status goes back unchanged, so an AlreadyExists here becomes the
            // migration's result, unlike the 1_0 method, which accepts it.
            return BTActivityDefinition.CreateSystemActivityDefinitions(systemDefs, context);
        }
        #endregion
    }
}
