/*
 * Migration step for the data_je_avocat schema that runs the base migration and then switches on
 * classification items through a migration context. Every item of the tax group type
 * classification is made selectable, active and immutable. In the intervenor role classification
 * only eight listed roles get that treatment. Each item is saved on its own, and the first failing
 * save ends the migration with its status.
 */
using OBVATO.Core.Types;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using System.Security.Cryptography.X509Certificates;
using OBVATO.Core.Milestones;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema activating the tax group types and the main intervenor roles
    /// </summary>
    public sealed class Data_JEAvocat_Schema_1_9 : Schema
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public Data_JEAvocat_Schema_1_9()
            : base("data_je_avocat")
        {
            // The parent is registered by class name as a plain string, so renaming that class
            // would not be caught by the compiler.
            AddParent("Data_JEAvocat_Schema_1_8");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get the instance of the DA object used to create Date Storage Schema
        /// </summary>
        /// <param name="storage">The DB Storage needed to created the schema content</param>
        /// <returns></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEAvocat_Schema_1_9(storage);
        }

        /// <summary>
        /// Migrate the Schema with the given storage
        /// </summary>
        /// <param name="storage">The storage used to migrate the Schema</param>
        /// <param name="progress">A progress pointer</param>
        /// <returns>The status</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The base migration runs first. Its status is kept in l_st but is not checked here,
            // and it is returned only if no item save below replaces it.
            Status l_st = base.Migrate(storage, progress);

            #region General part

            // This fresh Context ties the classification lookups and saves below to the given
            // storage in Migration mode, under a fixed user code.
            Context l_context = new Context();
            l_context.Storage = storage;
            l_context.CurrentUserCode = "jctest";
            l_context.Mode = ContextMode.Migration;

            #endregion

            // Get the code def
            ClassificationDef l_codeTypeDef = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(l_context, ClassificationSystemIds.TaxGroupTypes, true);
            if (l_codeTypeDef != null)
            {
                // Every item returned by GetRecursiveList is updated. A null definition or a null
                // list skips the block without error.
                var l_itemList = l_codeTypeDef.Items.GetRecursiveList();
                if (l_itemList != null)
                {
                    foreach (ClassificationItem l_item in l_itemList)
                    {
                        l_item.IsSelectable = true;
                        l_item.IsActive = true;
                        l_item.IsImmutable = true;
                        // Items are saved one at a time, so a failure part way returns at once and
                        // leaves the earlier items already saved.
                        l_st = l_item.Save();
                        if (l_st != Status.Success)
                        {
                            return l_st;
                        }
                    }
                }
            }

            // Get the code def
            ClassificationDef l_codeTypeRoleDef = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(l_context, ClassificationSystemIds.IntervenorRole, true);
            if (l_codeTypeRoleDef != null)
            {
                var l_itemList = l_codeTypeRoleDef.Items.GetRecursiveList();
                if (l_itemList != null)
                {
                    foreach (ClassificationItem l_item in l_itemList)
                    {
                        int l_roleSystemId = l_item.SystemId;
                        // Only these eight role system ids are changed. Any other role keeps its
                        // current flags and is not deactivated.
                        if (l_roleSystemId == IntervenorRoleSystemIds.MatterResponsible ||
                            l_roleSystemId == IntervenorRoleSystemIds.ClientResponsible ||
                            l_roleSystemId == IntervenorRoleSystemIds.Client ||
                            l_roleSystemId == IntervenorRoleSystemIds.Supplier ||
                            l_roleSystemId == IntervenorRoleSystemIds.SupplierResponsible ||
                            l_roleSystemId == IntervenorRoleSystemIds.EmployeeInvolvedInMatter ||
                            l_roleSystemId == IntervenorRoleSystemIds.ExternalMatterClient ||
                            l_roleSystemId == IntervenorRoleSystemIds.ExternalMatterResponsible)
                        {
                            l_item.IsActive = true;
                            l_item.IsSelectable = true;
                            l_item.IsImmutable = true;
                            l_st = l_item.Save();
                            if (l_st != Status.Success)
                            {
                                return l_st;
                            }
                        }
                    }
                }
            }

            // Reached only when every save succeeded, so l_st is Success from the last save. If
            // neither list gave an item to save, l_st is the base.Migrate result.
            return l_st;
        }

        #endregion
    }
}
