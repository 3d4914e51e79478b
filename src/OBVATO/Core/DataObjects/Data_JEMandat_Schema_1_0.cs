/*
 * Schema version that, after its base migration, seeds data for form matters: two intervenor-role
 * classification items, a sequence and three number expressions. Migrate builds its own
 * migration-mode context over the given storage, with the update user code. Each step returns the
 * first non-success Status and stops there. The role items are built by
 * Data_JEContentieux_Schema_1_0.CreateClassificationItem from the matter-type items and the
 * intervenor-role definition. The constructor records a dependency on
 * Data_JEContentieux_Schema_1_12.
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

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEMandat_Schema_1_0 : Schema
    {
        public const string c_name = C.Data_je_mandat;   // Schema name

        private Logger m_logger;

        /// <summary>Constructor</summary>
        public Data_JEMandat_Schema_1_0()
              : base(c_name)
        {
            // References other schemas
            AddDependency("Data_JEContentieux_Schema_1_12");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEMandat_Schema_1_0(storage);
        }

        /// <summary>
        /// Order of steps: base.Migrate first, then the role items, then the sequence, then the
        /// number expressions, whose expression text contains the sequence's name.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Every load and save below uses this context, so they all run in migration mode as
            // the update user over the migration's storage.
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = C.Code_jcupdate;

            context.Mode = ContextMode.Migration;

            Status status = base.Migrate(storage, progress);
            if (status != Status.Success)
                return status;

            // These numbers, 16, 17 and 19, are also the ClassItemSystemId values of the three
            // number expressions below.
            int intPosition = 16;
            int intPositionRequestor = 17;
            int intPositionApprover = 19;

            // Items of the matter-type classification, which are passed to the helper together
            // with the number arrays.
            var classItemCollection = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes).Items;

            // Two role items. The first gets all three numbers, the second only 17 and 19.
            List < ClassificationItemCreatorHelper > itemCreatorHelpers = new List < ClassificationItemCreatorHelper >() {
                new ClassificationItemCreatorHelper( "FRMD", "Demandeur (formulaire)", "Requester (form)", IntervenorRoleSystemIds.FormRequester, new[]{ intPosition, intPositionRequestor, intPositionApprover}),
                new ClassificationItemCreatorHelper( "FRMA", "Approbateur (formulaire)",  "Approve (form)", IntervenorRoleSystemIds.FormApprove, new[]{ intPositionRequestor, intPositionApprover})
            };

            ClassificationDef classificationDefIntervenorRole = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole);

            // Each item is saved before the next one is built. The first failed save is logged
            // with the item's French label and ends the migration with that Status.
            foreach(var itemCreatorHelper in itemCreatorHelpers)
            {
                var classItem = Data_JEContentieux_Schema_1_0.CreateClassificationItem(itemCreatorHelper, context, classItemCollection, classificationDefIntervenorRole);

                status = classItem.Save();
                if (status != Status.Success)
                {
                    Log.Error("Unable to create the IntervenorRoleClassification - " + classItem.Value.Values["fr"]);
                    return status;
                }

            }

            // The sequence starts at 1 and steps by 1. Its InfoBureauRef comes from the context's
            // current info bureau.
            SequenceDef sequenceDef = new SequenceDef(context);
            sequenceDef.Name = "SequenceForm";
            sequenceDef.IncrementValue = 1;
            sequenceDef.InitialValue = 1;
            sequenceDef.InfoBureauRef = context.GetCurrentInfoBureau();

            status = sequenceDef.Save();
            if (status != Status.Success)
                return status;

            // Three number expressions for FormMatter that differ only in Name and
            // ClassItemSystemId (16, 17, 19). All three share the same expression text, comment
            // and info bureau.
            NumberExpression dossierNumberExpression = new NumberExpression(context);
            dossierNumberExpression.Name = "DossierFromDraft";
            dossierNumberExpression.Expression = "R{SequenceForm:5}";
            dossierNumberExpression.ObjectClassId = ClassIds.Get(typeof(FormMatter));
            dossierNumberExpression.ClassDefSystemId = ClassificationSystemIds.MatterTypes;
            dossierNumberExpression.ClassItemSystemId = 16;
            dossierNumberExpression.Comment = "Numérotation des dossiers formulaires";
            dossierNumberExpression.InfoBureauRef = context.GetCurrentInfoBureau();

            status = dossierNumberExpression.Save();
            if (status != Status.Success)
                return status;

            dossierNumberExpression = new NumberExpression(context);
            dossierNumberExpression.Name = "DossierFromApprove";
            dossierNumberExpression.Expression = "R{SequenceForm:5}";
            dossierNumberExpression.ObjectClassId = ClassIds.Get(typeof(FormMatter));
            dossierNumberExpression.ClassDefSystemId = ClassificationSystemIds.MatterTypes;
            dossierNumberExpression.ClassItemSystemId = 17;
            dossierNumberExpression.Comment = "Numérotation des dossiers formulaires";
            dossierNumberExpression.InfoBureauRef = context.GetCurrentInfoBureau();

            status = dossierNumberExpression.Save();
            if (status != Status.Success)
                return status;


            dossierNumberExpression = new NumberExpression(context);
            dossierNumberExpression.Name = "DossierJurisMandatLawyer";
            dossierNumberExpression.Expression = "R{SequenceForm:5}";
            dossierNumberExpression.ObjectClassId = ClassIds.Get(typeof(FormMatter));
            dossierNumberExpression.ClassDefSystemId = ClassificationSystemIds.MatterTypes;
            dossierNumberExpression.ClassItemSystemId = 19;
            dossierNumberExpression.Comment = "Numérotation des dossiers formulaires";
            dossierNumberExpression.InfoBureauRef = context.GetCurrentInfoBureau();

            // The last save's Status is returned as it is, success or not.
            status = dossierNumberExpression.Save();

            return status;

        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEMandat_Schema_1_0")); }
        }
        #endregion


    }
}
