/*
 * Holds ExcelTemplate business objects either on their own or as children of a parent object. It
 * builds its items through the shared ExcelTemplateCreator. It reads and writes them through a
 * DAExcelTemplate that it creates on the context's storage. InitializeInstance leaves each new
 * item as the creator made it.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Excel templates of the reports.
    /// </summary>
    public class ExcelTemplateCollection : BusinessObjectCollection<ExcelTemplate>
    {
        public ExcelTemplateCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// Child form of the collection: parentIdAttribute names the column that links each item to
        /// the parent. assignParentTracker is handed on to the base class unchanged.
        /// </summary>
        public ExcelTemplateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ExcelTemplate> InstanceCreator
        {
            get { return Singleton<ExcelTemplateCreator>.Instance; }
        }

        protected override void InitializeInstance(ExcelTemplate instance)
        {
        }

        /// <summary>
        /// A new DAExcelTemplate is built on each call, always on the storage of this collection's
        /// Context.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAExcelTemplate(Context.Storage);
        }
    }
}
