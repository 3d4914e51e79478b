using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Notes; under a parent, the notes about it (its class and id).
    /// </summary>
    public class NoteCollection : BusinessObjectCollection<Note>
    {
        public NoteCollection(Context context = null) : base(context)
        {
        }

        public NoteCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Note> InstanceCreator
        {
            get { return Singleton<NoteCreator>.Instance; }
        }

        /// <summary>
        /// A note read under a parent is about that parent's class.
        /// </summary>
        protected override void InitializeInstance(Note instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under a parent, the parent id filter of the base applies to the notes of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(NoteAttributes.ObjectClassId) + "=" + ComputeQueryValue(NoteAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The notes take the related object's class as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (Note note in this)
                    note.ObjectClassId = relatedObject.ClassId;
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DANote(Context.Storage);
        }
    }
}
