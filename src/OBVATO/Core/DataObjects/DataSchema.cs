/*
 * Declares Data_JEContentieux versions 1.15 to 1.18 and Data_JEMandat versions 1.1 and 1.2. Each
 * takes its name from its 1_0 class and names its predecessor through AddParent. The four
 * JEContentieux versions override Migrate. Each builds a migration-mode Context on the given
 * storage, then creates classification items, numbering rules or dependencies through
 * BusinessTools helpers and entity collections. Versions 1.15 and 1.17 create activity-definition
 * type items and point existing activity definitions at them. Version 1.16 adds a matter type with
 * a "Dossier" child rule. Version 1.18 copies dependencies, adds a rule and syncs intervenor role
 * definitions.
 */
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.Exceptions;
using OBVATO.Classes;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// This is the newest JEContentieux version. Its migration gives the ProjectCategories matter
    /// type the dependencies of the Directive type plus its own numbering rule.
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_18 : Schema
    {
        #region Constructors

        public Data_JEContentieux_Schema_1_18()
            : base(Data_JEContentieux_Schema_1_0.c_name)
        {
            // Links to version 1.17.
            this.AddParent("Data_JEContentieux_Schema_1_17");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.18 data-access object for the given storage.
            return new DAData_JEContentieux_Schema_1_18(storage);
        }

        #endregion Methods

        #region Migrate methods

        /// <summary>
        /// Runs three stages on one context: it copies classification dependencies, adds the
        /// DossierTravail numbering rule, and then syncs intervenor role definitions. The status of
        /// that final sync becomes the method's result.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            //* * * * * * * * *
            // MatterClassification - Project au lieu de Case
            // - * * * * * * *

            Context context = new Context()
            {
                Storage = storage
            };
            // The user code and migration mode must be set before the lookups below, because each
            // of them receives this context.
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, false);

            // Get the MatterType classification items
            ClassificationItem projectCategory = BTClassification.GetClassification(context, ClassificationSystemIds.MatterTypes, (int)BusinessClassificationIds.MatterTypes.ProjectCategories, false);
            // Both lookups use the MatterTypes system and cast an enum member to int. If either
            // one comes back null, the dependency copy is skipped, but the numbering rule is still
            // created.
            ClassificationItem matterLitigation = BTClassification.GetClassification(context, ClassificationSystemIds.MatterTypes, (int)BusinessClassificationIds.MatterTypes.Directive, false);

            // Copy the dependencies
            if (projectCategory != null && matterLitigation != null)
            {
                ClassificationItemDependencyCollection deps = new ClassificationItemDependencyCollection(context);
                // Loads every dependency whose DependsOnItemId is the Id of the Directive item
                // held in matterLitigation.
                deps.Load(new Criterion(ListEntity.ClassificationItemDependency, ClassificationItemDependencyAttributes.DependsOnItemId, matterLitigation.Id, Criterion.Operators.Equal));

                foreach (ClassificationItemDependency dep in deps)
                {
                    // For each loaded dependency, a new row is saved with the same
                    // ClassificationItemId but with DependsOnItemId set to the ProjectCategories
                    // item, so the original rows stay in place. For example, a dependency of item
                    // 40 on the Directive item gains a twin that depends on the ProjectCategories
                    // item.
                    ClassificationItemDependency newDep = new ClassificationItemDependency(context);
                    newDep.DependsOnItemId = projectCategory.Id;
                    newDep.ClassificationItemId = dep.ClassificationItemId;

                    newDep.Save();
                }
            }

            // Get dossier expression
            NumberExpression dossierNE = BTNumberExpression.Get(NumberExpression.c_MatterExpressionName, context);
            // The new rule applies to Matter objects classified under the ProjectCategories matter
            // type. Its parent is the expression fetched by c_MatterExpressionName.
            NumberExpression caseNE = new NumberExpression(context);
            caseNE.Name = "DossierTravail";
            caseNE.ObjectClassId = ClassIds.Get(typeof(Matter));
            caseNE.ClassDefSystemId = ClassificationSystemIds.MatterTypes;
            caseNE.ClassItemSystemId = (int)BusinessClassificationIds.MatterTypes.ProjectCategories;
            caseNE.Parent = dossierNE;
            caseNE.Comment = "Même que Dossier";
            // This rule is tied to the context's current info bureau, a property the 1.16 rule
            // leaves unset.
            caseNE.InfoBureauRef = context.GetCurrentInfoBureau();
            // If the numbering rule cannot be saved, the step stops and returns that status.
            Status status = caseNE.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the DossierTravail NumberExpression");
                return status;
            }

            // Reached only after the numbering rule has saved. The status from the sync is
            // returned unchanged.
            return BTIntervenor.SyncSystemIntervenorRoleDefs(context);
        }

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger name carries the 1.18 suffix.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_18");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.17 adds one more activity-definition type and moves the write-off, write-up and
    /// regularization event definitions onto it.
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_17 : Schema
    {
        #region Constructors

        public Data_JEContentieux_Schema_1_17()
            : base(Data_JEContentieux_Schema_1_0.c_name)
        {
            // Links to version 1.16.
            this.AddParent("Data_JEContentieux_Schema_1_16");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.17 data-access object for the given storage.
            return new DAData_JEContentieux_Schema_1_17(storage);
        }

        #endregion Methods

        #region Migrate methods

        /// <summary>
        /// The new item must be saved before its Id is copied onto the event definitions. A failed
        /// item save therefore returns before any definition is loaded or changed.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context context = new Context()
            {
                Storage = storage
            };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            // Holds the status of the most recent save.
            Status status = Status.Success;

            // The new item is created under the ActivityDefTypes classification definition fetched
            // here.
            ClassificationDef ActivityDefType = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, ClassificationSystemIds.ActivityDefTypes, false);

            // Creates the item with the labels "Redressement" and "Write Off/Up". The value 8 goes
            // in the same argument position where 1.15 passes its SystemId values 1 through 7.
            ClassificationItem ClassificationTypeWriteOff = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Redressement", "Write Off/Up", 8, null, null, null), context, null, ActivityDefType, true);
            // Set before the save, so the immutable flag is stored together with the item.
            ClassificationTypeWriteOff.IsImmutable = true;
            status = ClassificationTypeWriteOff.Save();
            if (status != Status.Success)
            {
                // The log message reads the item's French label through the "fr" key.
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeWriteOff.Value.Values["fr"]);
                return status;
            }
            // Nine event system ids: the write-off, write-up and residue variants, each with and
            // without CF, plus MatterRegularization. All nine are fetched by one In criterion.
            int[] systemIds = new[]
            {
                (int)BusinessClassificationIds.Events.MatterWriteOff,
                (int)BusinessClassificationIds.Events.MatterWriteUp,
                (int)BusinessClassificationIds.Events.MatterWriteResidueOff,
                (int)BusinessClassificationIds.Events.MatterWriteResidueUp,
                (int)BusinessClassificationIds.Events.MatterWriteOffCF,
                (int)BusinessClassificationIds.Events.MatterWriteUpCF,
                (int)BusinessClassificationIds.Events.MatterWriteResidueOffCF,
                (int)BusinessClassificationIds.Events.MatterWriteResidueUpCF,
                (int)BusinessClassificationIds.Events.MatterRegularization,
            };
            ActivityDefinitionCollection eventdefs = new ActivityDefinitionCollection(context);
            eventdefs.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, systemIds, Criterion.Operators.In));

            // Only the in-memory definitions change inside this loop. Every loaded definition gets
            // the same CodeTypeId, whichever of the nine ids it has.
            foreach (ActivityDefinition eventDef in eventdefs)
            {
                eventDef.CodeTypeId = ClassificationTypeWriteOff.Id;
            }

            // One Save call writes all the changed definitions, and its status is the method's
            // result.
            return eventdefs.Save();
        }

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_17");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.16 adds a "General Invoice" matter type and a numbering rule for it that inherits
    /// from "Dossier".
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_16 : Schema
    {
        #region Constructors

        public Data_JEContentieux_Schema_1_16()
            : base(Data_JEContentieux_Schema_1_0.c_name)
        {
            // Links to version 1.15.
            this.AddParent("Data_JEContentieux_Schema_1_15");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.16 data-access object for the given storage.
            return new DAData_JEContentieux_Schema_1_16(storage);
        }

        #endregion Methods

        #region Migrate methods

        /// <summary>
        /// Runs two dependent steps in order: it creates the matter type item, then builds the
        /// numbering rule keyed to that type's system value. Each step returns its status as soon
        /// as it fails.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context context = new Context()
            {
                Storage = storage
            };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            Status status = Status.Success;

            // The matter type definition that the new item is created under.
            ClassificationDef MatterType = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, false);

            // Add a new classification Simple
            ClassificationItem GeneralInvoice = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Facture générale", "General Invoice", (int)BusinessClassificationIds.MatterTypes.DrawingInvoice, null, null, null), context, null, MatterType, true);
            // Saves the "Facture générale"/"General Invoice" item, created with the DrawingInvoice
            // matter type value as its system id. A failure returns before any numbering rule is
            // touched.
            status = GeneralInvoice.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the MatterTypesClassification - " + GeneralInvoice.Value.Values["fr"]);
                return status;
            }
            // BaseNE starts empty and is filled by Load with the expression named "Dossier".
            NumberExpression BaseNE = new NumberExpression(context);

            status = BaseNE.Load(new Criterion(BaseEntity.NumberExpression, NumberExpressionAttributes.Name, "Dossier", Criterion.Operators.Equal));

            // If Load does not succeed, the method returns that status and the child rule is never
            // built. The item saved above stays in place.
            if (status != Status.Success)
            {
                Log.Error("Unable to find the Dossier NumberExpression - " + GeneralInvoice.Value.Values["fr"]);
                return status;
            }

            // The child rule "DossierInvoice" applies to Matter objects of the DrawingInvoice type
            // and inherits from "Dossier" through Parent. The status of its Save is the method's
            // result.
            NumberExpression DossierInvoiceNE = new NumberExpression(context);
            DossierInvoiceNE.Name = "DossierInvoice";
            DossierInvoiceNE.ObjectClassId = ClassIds.Get(typeof(Matter));
            DossierInvoiceNE.ClassDefSystemId = ClassificationSystemIds.MatterTypes;
            DossierInvoiceNE.ClassItemSystemId = (int)BusinessClassificationIds.MatterTypes.DrawingInvoice;
            DossierInvoiceNE.Parent = BaseNE;
            DossierInvoiceNE.Comment = "Même que Dossier";

            status = DossierInvoiceNE.Save();
            return status;
        }

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_16");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.15 adds seven activity-definition type items and assigns each of seven event
    /// definitions to one of them. It also depends on the event chain.
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_15 : Schema
    {
        #region Constructors

        public Data_JEContentieux_Schema_1_15()
            : base(Data_JEContentieux_Schema_1_0.c_name)
        {
            // Links to version 1.14.
            this.AddParent("Data_JEContentieux_Schema_1_14");
            // Declares a dependency on EventSchema_1_20, named by string in the same way as the
            // parent.
            this.AddDependency("EventSchema_1_20");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.15 data-access object for the given storage.
            return new DAData_JEContentieux_Schema_1_15(storage);
        }

        #endregion Methods

        #region Migrate methods

        /// <summary>
        /// Creates and saves all seven items before it loads any event definition, because the
        /// switch below reads each item's Id. A failure at item n leaves items 1 to n-1 saved and
        /// no definition changed.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context context = new Context()
            {
                Storage = storage
            };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            Status status = Status.Success;

            ClassificationDef ActivityDefType = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, ClassificationSystemIds.ActivityDefTypes, false);

            // SystemId is reused. It first holds the system id, 1 to 7, passed to each new item,
            // and later holds the current definition's id inside the loop.
            int SystemId = 1;
            // Each of the seven blocks follows the same pattern: create the item under
            // ActivityDefTypes, mark it immutable, save it and return on failure.
            ClassificationItem ClassificationTypeAdministrativeSupport = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Entente", "Agreement", SystemId, null, null, null), context, null, ActivityDefType, true);
            ClassificationTypeAdministrativeSupport.IsImmutable = true;
            status = ClassificationTypeAdministrativeSupport.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeAdministrativeSupport.Value.Values["fr"]);
                return status;
            }

            // 2022-11-24 - Changement de Work en collecting
            SystemId = 2;
            // This second item, "Recouvrement"/"Collection", is the one that Work events receive
            // in the switch below.
            ClassificationItem ClassificationTypeCollection = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Recouvrement", "Collection", SystemId, null, null, null), context, null, ActivityDefType, true);
            ClassificationTypeCollection.IsImmutable = true;
            status = ClassificationTypeCollection.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeCollection.Value.Values["fr"]);
                return status;
            }
            // Items 3 to 7 follow the same pattern, with system ids 3 to 7.
            SystemId = 3;
            ClassificationItem ClassificationTypeFormation = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Formation", "Formation", SystemId, null, null, null), context, null, ActivityDefType, true);
            ClassificationTypeFormation.IsImmutable = true;
            status = ClassificationTypeFormation.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeFormation.Value.Values["fr"]);
                return status;
            }
            SystemId = 4;
            ClassificationItem ClassificationTypeHoliday = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Férié", "Holiday", SystemId, null, null, null), context, null, ActivityDefType, true);
            ClassificationTypeHoliday.IsImmutable = true;
            status = ClassificationTypeHoliday.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeHoliday.Value.Values["fr"]);
                return status;
            }
            SystemId = 5;
            ClassificationItem ClassificationTypeIllness = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Maladie", "Illness", SystemId, null, null, null), context, null, ActivityDefType, true);
            ClassificationTypeIllness.IsImmutable = true;
            status = ClassificationTypeIllness.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeIllness.Value.Values["fr"]);
                return status;
            }
            SystemId = 6;
            ClassificationItem ClassificationTypeOffice = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Bureau", "Office", SystemId, null, null, null), context, null, ActivityDefType, true);
            ClassificationTypeOffice.IsImmutable = true;
            status = ClassificationTypeOffice.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeOffice.Value.Values["fr"]);
                return status;
            }
            SystemId = 7;
            ClassificationItem ClassificationTypeVacation = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Vacance", "Vacation", SystemId, null, null, null), context, null, ActivityDefType, true);
            ClassificationTypeVacation.IsImmutable = true;
            status = ClassificationTypeVacation.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the ActivityDefTypeClassification - " + ClassificationTypeVacation.Value.Values["fr"]);
                return status;
            }
            // Seven event system ids are loaded by a single In criterion, so their order here has
            // no effect.
            int[] systemIds = new[]
            {
                (int)BusinessClassificationIds.Events.AdministrativeSupport,
                (int)BusinessClassificationIds.Events.Work,
                ((int)BusinessClassificationIds.Events.Training),
                ((int)BusinessClassificationIds.Events.Holiday),
                ((int)BusinessClassificationIds.Events.Illness),
                ((int)BusinessClassificationIds.Events.Office),
                ((int)BusinessClassificationIds.Events.Vacation)
            };
            ActivityDefinitionCollection eventDefs = new ActivityDefinitionCollection(context);
            eventDefs.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, systemIds, Criterion.Operators.In));

            foreach (ActivityDefinition eventDef in eventDefs)
            {
                // A null SystemId becomes 0 so that the switch can run on an int. A definition
                // whose value matches no case keeps its loaded CodeTypeId.
                SystemId = eventDef.SystemId ?? 0;
                switch (SystemId)
                {
                    case (int)BusinessClassificationIds.Events.AdministrativeSupport:
                        eventDef.CodeTypeId = ClassificationTypeAdministrativeSupport.Id;
                        break;
                    // Work events are mapped to the Collection item, system id 2, rather than to
                    // an item named after Work.
                    case (int)BusinessClassificationIds.Events.Work:
                        eventDef.CodeTypeId = ClassificationTypeCollection.Id;
                        break;
                    case (int)BusinessClassificationIds.Events.Training:
                        eventDef.CodeTypeId = ClassificationTypeFormation.Id;
                        break;
                    case (int)BusinessClassificationIds.Events.Holiday:
                        eventDef.CodeTypeId = ClassificationTypeHoliday.Id;
                        break;
                    case (int)BusinessClassificationIds.Events.Illness:
                        eventDef.CodeTypeId = ClassificationTypeIllness.Id;
                        break;
                    case (int)BusinessClassificationIds.Events.Office:
                        eventDef.CodeTypeId = ClassificationTypeOffice.Id;
                        break;
                    case (int)BusinessClassificationIds.Events.Vacation:
                        eventDef.CodeTypeId = ClassificationTypeVacation.Id;
                        break;
                }
            }

            // Saves every loaded definition in one call. If no definition matched the ids, the
            // loop changed nothing before this Save.
            return eventDefs.Save();
        }

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_15");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Data_JEMandat version 1.2 has parent 1.1 and no migration of its own.
    /// </summary>
    public sealed class Data_JEMandat_Schema_1_2 : Schema
    {
        #region Constructors

        public Data_JEMandat_Schema_1_2()
            : base(Data_JEMandat_Schema_1_0.c_name)
        {
            // Links to version 1.1.
            this.AddParent("Data_JEMandat_Schema_1_1");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.2 data-access object for the given storage.
            return new DAData_JEMandat_Schema_1_2(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEMandat_Schema_1_2");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Data_JEMandat version 1.1 is the first version after 1_0. It takes its schema name from the
    /// 1_0 class and has no migration.
    /// </summary>
    public sealed class Data_JEMandat_Schema_1_1 : Schema
    {
        #region Constructors

        public Data_JEMandat_Schema_1_1()
            : base(Data_JEMandat_Schema_1_0.c_name)
        {
            // Links to version 1_0, which is also the source of the name passed to the base.
            this.AddParent("Data_JEMandat_Schema_1_0");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.1 data-access object for the given storage.
            return new DAData_JEMandat_Schema_1_1(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEMandat_Schema_1_1");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

}
