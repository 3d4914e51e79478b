/*
 * Declares version 1.3 of the "data_je_contentieux2" schema, parented to 1.2, whose migration adds
 * an intervenor role item and then resyncs the system intervenor role definitions. The item is
 * built from a helper carrying the code "WFPR", French and English labels and the system id
 * IntervenorRoleSystemIds.PayerRespondant. It is placed in the intervenor-role classification
 * definition and saved. A null item gives UnknownError, a failed save is logged with the French
 * label and returned, and the status of SyncSystemIntervenorRoleDefs is the final result.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux2_Schema_1_3 : Schema
    {
        public Data_JEContentieux2_Schema_1_3() : base("data_je_contentieux2")
        {
            AddParent(nameof(Data_JEContentieux2_Schema_1_2));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux2_Schema_1_3(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };            
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var status = Status.Success;

            var creator = new ClassificationItemCreatorHelper("WFPR",
                                                              "À l’attention de (Payeur)",
                                                              "To the attention of (Payer)",
                                                              IntervenorRoleSystemIds.PayerRespondant,
                                                              null);

            var definition = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole);
            // The final argument true is passed unchanged to the shared creator in
            // Data_JEContentieux_Schema_1_0. A null result stops the migration before anything is
            // saved.
            var item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(creator, context, null, definition, true);
            if (item == null)
                return Status.UnknownError;

            status = item.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the IntervenorRoleClassification - " + item.Value.Values[OBVATO.Classes.ClassificationStandardNames.Fr]);
                return status;
            }

            // The sync runs only after the new role item has been saved, so the role exists in
            // storage when the definitions are resynced.
            return BTIntervenor.SyncSystemIntervenorRoleDefs(context);
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux2_Schema_1_2");
                }
                return m_logger;
            }
        }
    }
}
