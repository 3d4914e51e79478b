using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Sql.Query;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BusinessSchema_1_50.
    /// BR00819 Migration de la ActorChoiceType des formMetaData
    /// </summary>
    public sealed class BusinessSchema_1_50 : Schema
    {
        #region Public Constants Members

        /// <summary>
        /// Name of schema.
        /// </summary>
        public new const string c_name = "business";
        #endregion

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BusinessSchema_1_50()
            : base(c_name)
        {
            // Runs after BusinessSchema_1_49 in the business chain.
            AddParent("BusinessSchema_1_49");            
        }
        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_50(storage);
        }

        /// <summary>
        /// Migre les FormItems 
        /// </summary>
        /// <param name="storage">Storage dans lequel il faut migrer</param>
        /// <param name="progress">Objet de gestion de la progression de la migration</param>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status result = Status.Success;

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            
            // Every form item is loaded in one pass, without paging.
            FormItemCollection col = new FormItemCollection(context);
            col.Load();
            foreach(FormItem fi in col)
            {
                if(fi.MetaData != null)
                {
                    // An item that has at least one available actor is set to ActorList. An empty
                    // or null list gives Actor360. Items with no MetaData are left unchanged.
                    if (fi.MetaData.AvailableActorIds != null && fi.MetaData.AvailableActorIds.Any())
                    {
                        fi.MetaData.ActorChoiceType = ActorChoiceType.ActorList;
                    }
                    else
                    {
                        fi.MetaData.ActorChoiceType = ActorChoiceType.Actor360;
                    }
                }
            }
            // All items are saved at once. The save status is returned as the result of this step.
            var res = col.Save();
            result = res;
            
            return result;
        }
        #endregion

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_50");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
