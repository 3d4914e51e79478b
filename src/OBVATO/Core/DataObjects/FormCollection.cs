/*
 * Holds Form objects built by the shared FormCreator and read through a DAForm on the context's
 * storage. When the parent is a FormGroup, each initialized form gets that group's id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormCollection : BusinessObjectCollection<Form>
    {
        public FormCollection(Context context = null) : base(context)
        {
        }

        public FormCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Form> InstanceCreator
        {
            get { return Singleton<FormCreator>.Instance; }
        }

        protected override void InitializeInstance(Form instance)
        {
            // Any other parent, or none, leaves FormGroupId as it was.
            if (Parent is FormGroup)
                instance.FormGroupId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAForm(Context.Storage);
        }
    }
}
