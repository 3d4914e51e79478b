/*
 * Holds FormGroup objects built by the shared FormGroupCreator and read through a DAFormGroup on
 * the context's storage. The second constructor links the collection to a parent through the given
 * parent-id attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormGroupCollection : BusinessObjectCollection<FormGroup>
    {
        public FormGroupCollection(Context context = null) : base(context)
        {
        }

        public FormGroupCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FormGroup> InstanceCreator
        {
            get { return Singleton<FormGroupCreator>.Instance; }
        }

        /// <summary>
        /// Form groups take no id from the collection's parent, so nothing is set here.
        /// </summary>
        protected override void InitializeInstance(FormGroup instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFormGroup(Context.Storage);
        }
    }
}
