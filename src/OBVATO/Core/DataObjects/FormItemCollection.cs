/*
 * Holds FormItem objects built by the shared FormItemCreator and read through a DAFormItem on the
 * context's storage. The second constructor links the collection to a parent through the given
 * attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormItemCollection : BusinessObjectCollection<FormItem>
    {
        public FormItemCollection(Context context = null) : base(context)
        {
        }

        public FormItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FormItem> InstanceCreator
        {
            get { return Singleton<FormItemCreator>.Instance; }
        }

        /// <summary>
        /// No parent id is copied into form items here, whatever the parent is.
        /// </summary>
        protected override void InitializeInstance(FormItem instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFormItem(Context.Storage);
        }
    }
}
