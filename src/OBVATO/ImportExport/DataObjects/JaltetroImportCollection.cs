/*
 * Hierarchical collection of JaltetroImport records. Items are made through the
 * JaltetroImportCreator singleton and stored through DAJaltetroImport. When the collection has a
 * parent, loading is limited to rows whose parent id column equals that parent's id. The
 * context-only constructor has no parent and sets LoadFlat instead.
 */
using System;
using System.Data.Common;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataBinding;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Hierarchy;
using OBVATO.Core.Utils;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport.DataObjects
{
    public class JaltetroImportCollection : HierarchicalBusinessObjectCollection<JaltetroImport, JaltetroImportCollection>
    {
        #region Constructors
        public JaltetroImportCollection(Context context = null) :
            base(context)
        {
            // Set only in this constructor. The parent-bound constructor leaves LoadFlat as the
            // base class sets it.
            LoadFlat = true;
        }

        public JaltetroImportCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) :
            base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }
        #endregion
    


        #region BusinessObjectCollection Implementation
        protected override void InitializeInstance(JaltetroImport instance)
        {
        }

        /// <summary>
        /// Without a parent nothing is added, so the query covers every row. With a parent whose id
        /// is 12, the clause compares the ParentId column with the formatted parameter for 12.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            if(Parent != null)
            {
                queryBuilder += " WHERE ";
                queryBuilder += ColumnName(HierarchicalAttributes.ParentId) + "=" + queryBuilder.FormatParam(Parent.Id, false);
            }
        }

        /// <summary>
        /// Every item this collection builds comes from the shared JaltetroImportCreator instance.
        /// </summary>
        protected override IBusinessObjectCreator<JaltetroImport> InstanceCreator { get { return Singleton<JaltetroImportCreator>.Instance; } }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJaltetroImport(this.Context.Storage);
        }
        #endregion

        #region Private
        #region Logging
        /// <summary>
        /// Registered under the GedImportCollection logger name on first access, then cached.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.ImportExport.DataObjects.GedImportCollection");
                return m_logger;
            }
        }
        private Logger m_logger;
        #endregion
        #endregion
    }
}
