/*
 * Version 1_6 of "data_je_contentieux" adds two intervenor-role classification items, REDD and
 * CDM, after the base migration, each with French and English labels and a role system id. It
 * reads the MatterTypes items and the IntervenorRole classification definition, then passes both,
 * with each creator, to Data_JEContentieux_Schema_1_0.CreateClassificationItem. Each new item is
 * saved at once, and the first failed save is logged and its status returned.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.Extra_Tables.Common;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Update;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using OBVATO.Classes;
namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_6 : Schema
    {
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_6()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_5");
            // Besides its parent 1_5, this version depends on MatterSchema_1_14.
            AddDependency("MatterSchema_1_14");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_6(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Unlike the avocat schemas, the context here is built only after the base migration
            // has returned Ok.
            Status result = base.Migrate(storage, progress);
            if (result != Status.Ok)
            {
                return result;
            }

            var context = new Context { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            // Each helper receives this value as its one-element array.
            const int allValidEntity = 14;

            ClassificationDef itemDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, false);
            ClassificationItemCollection items = itemDef.Items;
            var creators = new List<ClassificationItemCreatorHelper>
                           {
                               new ClassificationItemCreatorHelper(
                                   "REDD",
                                   "Responsable externe du dossier",
                                   "External Matter responsible",
                                   IntervenorRoleSystemIds.ExternalMatterResponsible,
                                   new[] { allValidEntity }),
                               new ClassificationItemCreatorHelper(
                                   "CDM",
                                   "Client du mandat",
                                   "Client of the mandate",
                                   IntervenorRoleSystemIds.ExternalMatterClient,
                                   new[] { allValidEntity })
                           };

            ClassificationDef classification = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, false);
            foreach (var creator in creators)
            {
                // Items are created and saved one at a time, so if the CDM save fails, REDD is
                // already stored.
                var newitem = Data_JEContentieux_Schema_1_0.CreateClassificationItem(creator, context, items, classification, true);
                result = newitem.Save();
                if (result != Status.Ok)
                {
                    // The log names the item by its French label, for example "Client du mandat"
                    // when the CDM save fails.
                    Log.Error("Unable to create the IntervenorRoleClassification - " + newitem.Value.Values["fr"]);
                    return result;
                }
            }

            // After the loop, this is the status of the last Save, which is Ok when both saves
            // succeeded.
            return result;
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_6")); }
        }
    }
}
