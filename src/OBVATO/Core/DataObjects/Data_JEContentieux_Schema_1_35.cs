/*
 * Declares version 1.35 of the "data_je_contentieux" schema, parented to 1.34, whose migration
 * adds a "Client" matter type. It resets the localizable string list named
 * classification_item_value and then creates the new item. The item has an empty code, the label
 * Client in both languages and system id 23, and it goes into the matter-types definition. A
 * failed save is logged with the French label and its status is returned.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_35 : Schema
    {
        public Data_JEContentieux_Schema_1_35() : base("data_je_contentieux")
        {
            AddParent(nameof(Data_JEContentieux_Schema_1_34));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_35(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var status = Status.Success;

            Singleton<LocalizableStringManager>.Instance.ResetStringList("classification_item_value", context);

            var definition = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.MatterTypes);
            // The item goes under the matter-types definition fetched just above, with system id
            // 23, and true is passed as the final argument to the shared creator.
            var item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Client", "Client", 23), context, null, definition, true);
            status = item.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the MatterTypesClassification - " + item.Value.Values[OBVATO.Classes.ClassificationStandardNames.Fr]);
                return status;
            }

            return status;
        }

        /// <summary>
        /// The logger is created on the first read of Log and is used here only for the failed-save
        /// message.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_35");
                }
                return m_logger;
            }
        }
    }
}
