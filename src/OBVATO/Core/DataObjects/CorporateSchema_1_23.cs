/*
 * Declares version 1.23 of the "corporate" schema, parented to 1.22. Its migration first runs the
 * base migration and then creates a classification definition for agent functions, linked to the
 * CorpoAgent class, with two items under it. Any non-success status, whether from the base step or
 * from either save, is returned right away, so later steps are not attempted.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    public sealed class CorporateSchema_1_23 : Schema
    {
        public CorporateSchema_1_23() : base("corporate")
        {
            AddParent(nameof(CorporateSchema_1_22));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_23(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The context runs in Migration mode under the user code "jcupdate", and it is shared
            // by the definition and both items created below.
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var status = base.Migrate(storage, progress);
            if (status != Status.Success)
                return status;

            status = CreateCorpoAgentFunctions(context);
            return status;
        }

        private Status CreateCorpoAgentFunctions(Context context)
        {
            // The definition carries fr, en and sys labels and is tied to the class id of
            // CorpoAgent. A null result becomes UnknownError, because the items below need a
            // definition to belong to.
            var definition = BTClassification.CreateClassificationDef(new Dictionary<string, string>() { {"fr", "Fonction pour agent / fondé de pouvoir" }, { "en", "Function for agent / attorney" }, { "sys", "Fonction pour agent / fondé de pouvoir" } }, Classes.ClassificationSystemIds.CorpoAgentFunction, new int[] { Classes.ClassIds.Get(typeof(CorpoAgent)) }, context);
            if (definition == null)
                return Status.UnknownError;

            // Agent is created with 1 as its final argument and saved before Attorney, which gets
            // 2. If the Agent save fails, Attorney is never created.
            var status = BTClassification.CreateClassificationItem(definition, new Dictionary<string, string>() { {"fr", "Agent" }, { "en", "Agent" }, { "sys", "Agent" } }, context, null, 1).Save();
            if (status != Status.Success)
                return status;

            status = BTClassification.CreateClassificationItem(definition, new Dictionary<string, string>() { {"fr", "Fondé de pouvoir" }, { "en", "Attorney" }, { "sys", "Fondé de pouvoir" } }, context, null, 2).Save();
            if (status != Status.Success)
                return status;

            return Status.Success;
        }

        /// <summary>
        /// The logger is created on the first read of Log and reused afterwards.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_23");
                }
                return m_logger;
            }
        }
    }
}
