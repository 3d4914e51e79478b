/*
 * Migration step that adds an employee matter type and gives every employee a matter of that type.
 * It creates the Employé/Employee matter type with system id 18 and an EMPY intervenor role that
 * lists that type. Next come a sequence and a number expression bound to EmployeeMatter and type
 * 18, and then one EmployeeMatter for each loaded employee, numbered by that expression. Each step
 * relies on the objects saved before it, and the first save that fails ends the migration with its
 * status.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    // [03.11.02 - 2021-08-10] Types de dossier, numérotation des dossiers autre que par activités
    public sealed class Data_JEContentieux_Schema_1_14 : Schema
    {
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_14() : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_13");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_14(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context()
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration
            };
            var result = Status.Success;

            #region Type de dossier - Employee

            // Ajout du type de dossier pour le employé
            var typeDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, false);
            // The empty first argument leaves the type without a code. The 18 here must stay equal
            // to employementMatterType below, which the role and the number expression both use.
            var newType = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Employé", "Employee", 18), context, null, typeDef);
            result = newType.Save();
            if (result != Status.Success)
            {
                // The French label identifies the failing item in the log.
                Log.Error($"Unable to create the MatterTypesClassification - {newType.Value.Values["fr"]}");
                return result;
            }

            // Ajout des rôles des intervenants  lié au nouveaux type de dossier
            int employementMatterType = 18;
            // The last argument lists matter type 18, the type created just above.
            var intervenorRoles = new List<ClassificationItemCreatorHelper>()
            {
                new ClassificationItemCreatorHelper("EMPY", "Employé", "Employee", IntervenorRoleSystemIds.Employee, new[] { employementMatterType })
            };
            var collClassDef = typeDef.Items;
            var intervidef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, false);
            foreach (var intervenorRole in intervenorRoles)
            {
                var newRole = Data_JEContentieux_Schema_1_0.CreateClassificationItem(intervenorRole, context, collClassDef, intervidef);
                result = newRole.Save();
                if (result != Status.Success)
                {
                    Log.Error($"Unable to create the IntervenorRoleClassification - {newRole.Value.Values["fr"]}");
                    return result;
                }
            }

            #endregion

            #region Sequence et expression pour le nouveau type de dossier

            // The number expression refers to this sequence by its Name inside the braces, so the
            // two strings must stay identical.
            var equenceDef = new SequenceDef(context)
            {
                Name = "SequenceEmployee",
                IncrementValue = 1,
                InitialValue = 1,
                InfoBureauRef = context.GetCurrentInfoBureau()
            };

            result = equenceDef.Save();
            if (result != Status.Success)
            {
                return result;
            }
            var numExpr = new NumberExpression(context)
            {
                Name = "DossierEmployee",
                Expression = "E{SequenceEmployee:4}",  // => E0001
                ObjectClassId = ClassIds.Get(typeof(EmployeeMatter)),
                ClassDefSystemId = ClassificationSystemIds.MatterTypes,
                ClassItemSystemId = employementMatterType,
                Comment = "Numérotation des dossier employe",
                InfoBureauRef = context.GetCurrentInfoBureau()
            };
            result = numExpr.Save();
            if (result != Status.Success)
            {
                return result;
            }

            #endregion

            #region Create Matter for employee

            var employeeColl = new EmployeeCollection(context);
            employeeColl.Load();
            // Each employee gets one new matter with that employee's dates, language and
            // InfoBureauId. For example, with three employees and an initial value of 1 with
            // increment 1, the numbers run E0001, E0002, E0003.
            foreach (var employee1 in employeeColl)
            {
                // The cast uses as, so matter would be null if CreateMatter returned some other
                // type, and the next line would then throw.
                var matter = BTMatter.CreateMatter(newType, context) as EmployeeMatter;
                matter.Number = numExpr.GetNextNumber();
                matter.EmployeeActorId = employee1.ActorId;
                matter.Description = employee1.Actor.DisplayName;
                matter.Language = employee1.Actor.Language;
                matter.Start = employee1.Start;
                matter.End = employee1.End;
                matter.InfoBureauId = employee1.InfoBureauId;
                result = matter.Save();
                if (result != Status.Success)
                {
                    return result;
                }
            }

            #endregion            

            return result;
        }

        private Logger Log
        {
            get
            {
                // Created on first access and then cached in m_logger.
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_14"));
            }
        }
    }
}
