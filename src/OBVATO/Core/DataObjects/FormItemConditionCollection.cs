/*
 * Holds FormItemCondition objects built by the shared FormItemConditionCreator and read through a
 * DAFormItemCondition on the context's storage. Under a FormItem parent, each condition it
 * initializes gets that item's id, so the condition belongs to the item.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormItemConditionCollection : BusinessObjectCollection<FormItemCondition>
    {
        public FormItemConditionCollection(Context context = null) : base(context)
        {
        }

        public FormItemConditionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FormItemCondition> InstanceCreator
        {
            get { return Singleton<FormItemConditionCreator>.Instance; }
        }

        protected override void InitializeInstance(FormItemCondition instance)
        {
            // Any other parent, or none, leaves FormItemId untouched.
            if (Parent is FormItem)
                instance.FormItemId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFormItemCondition(Context.Storage);
        }
    }
}
