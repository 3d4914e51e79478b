/*
 * Holds FinancialTemplate objects, made by the shared FinancialTemplateCreator and read through a
 * DAFinancialTemplate on the context's storage. Either constructor may be used; the second links
 * the collection to a parent through the given parent-id attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Templates of financial documents.
    /// </summary>
    public class FinancialTemplateCollection : BusinessObjectCollection<FinancialTemplate>
    {
        public FinancialTemplateCollection(Context context = null) : base(context)
        {
        }

        public FinancialTemplateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FinancialTemplate> InstanceCreator
        {
            get { return Singleton<FinancialTemplateCreator>.Instance; }
        }

        /// <summary>
        /// Templates take no parent id, whatever the collection's parent, so instances are left
        /// untouched.
        /// </summary>
        protected override void InitializeInstance(FinancialTemplate instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFinancialTemplate(Context.Storage);
        }
    }
}
