/*
 * Declares the step for the "base" schema whose parent is BaseSchema_1_17 and whose data-access
 * object is a DABaseSchema_1_18 bound to the given storage. Its Migrate runs the inherited
 * migration first and stops on any non-success status. It then walks the matter-type
 * classification items, including the inactive ones requested by the true flag, in a migration
 * context. An item with SystemId 0 and a nonzero BasedOnSystemId gets a number expression added
 * for its matter type. Any other item has the number expression found for its SystemId pointed at
 * the item's Id and saved. The first failing status is returned at once.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BaseSchema_1_18.
    /// ER9832 Migre les ClassificationItem dont BasedOnSystemId != 0 indépendamment du SystemId en valeur fixe.
    /// ER9835 Ajout de la standardisation des classifications "Dossiers / types".
    /// </summary>
    public sealed class BaseSchema_1_18 : Schema
    {       
        #region Public Constants Members

        /// <summary>
        /// Name of schema.
        /// </summary>
        public new const string c_name = "base";
        #endregion

        #region Private Members - Log
        private Logger m_logger;
        /// <summary>
        /// Creates the logger on the first read and then keeps returning the same instance from
        /// m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BaseSchema_1_18");
                }
                return m_logger;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BaseSchema_1_18() : base(c_name)
        {            
            AddParent("BaseSchema_1_17");            
        }

        #endregion

        #region Base Class Overrides

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_18(storage);
        }

        /// <summary>
        /// Surchage de la méthode qui permet de mettre a jour les classification items ayant un BasedOnSystemId de 0 ou null.
        /// </summary>
        /// <param name="storage">Storage.</param>
        /// <param name="progress">Progress.</param>
        /// <returns>Status.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The item loop below runs only after the inherited migration has succeeded, so its
            // work is never applied on top of a failed base step.
            Status result = base.Migrate(storage, progress);
            if (result != Status.Success)
                return result;

            Context context = null;
            context = new Context();
            context.Storage = storage;
            // Every save in this step runs under this fixed user code and in Migration mode.
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            foreach (ClassificationItem classificationItem in BusinessTools.BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true).Items)
            {
                // For example, SystemId 0 with BasedOnSystemId 5 takes this branch, while SystemId
                // 0 with BasedOnSystemId null or 0 falls through to the lookup below.
                if (classificationItem.SystemId == 0 && classificationItem.BasedOnSystemId != null && classificationItem.BasedOnSystemId != 0)
                {
                    // On success the item is done and the loop moves on; on failure the loop ends
                    // and that status is returned.
                    result = BusinessTools.BTNumberExpression.AddForMatterType(classificationItem, context);
                    if (result == Status.Success)
                        continue;
                    return result;
                }

                // A null lookup result leaves the item untouched and is not treated as an error.
                NumberExpression numberExpression = BusinessTools.BTNumberExpression.GetForSystemMatter((int)classificationItem.SystemId, context);
                if(numberExpression != null)
                {
                    numberExpression.ClassificationItemId = classificationItem.Id;
                    result = numberExpression.Save();
                    if (result != Status.Success)
                        return result;
                }
            }

            // With no items this is still the Success from the base migration; otherwise it is the
            // status of the last add or save.
            return result;
        }
        #endregion
    }
}
