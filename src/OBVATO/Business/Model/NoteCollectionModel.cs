using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// This class represents a notes model.
    /// </summary>
    public class NoteCollectionModel : BusinessObjectCollectionModel<NoteModel, Note>
    {
        /// <summary>
        /// Builds a new instance of the NoteModelCollection class using a notes collection as the
        /// source note collection.
        /// </summary>
        /// <param name="notes">The source note collection data to work with.</param>
        public NoteCollectionModel(NoteCollection notes)
            : base(notes)
        {
            // Called here so the collection is filled from the notes and then begins mirroring
            // later changes back to them.
            InitializeCollection();
        }

        protected override NoteModel CreateItem(Note sourceItem)
        {
            return new NoteModel(sourceItem);
        }

        protected override Note GetSourceItem(NoteModel item)
        {
            return item.Note;
        }

        /// <summary>
        /// Gets the name of the type of model(notes)
        /// </summary>
        public override string Name
        {
            get { return ModelStrings.NoteCollectionModelName; }
        }

        /// <summary>
        /// Ties a note to the collection's parent object by its id and class id. Nothing is done
        /// when the source collection has no parent.
        /// </summary>
        protected override void SetCollectionParent(NoteModel item)
        {
            NoteCollection sourceCollection = m_SourceCollection as NoteCollection;
            if (sourceCollection != null && sourceCollection.Parent != null)
            {
                OBVATO.Core.DataObjects.Note note = item.Note;
                note.ObjectId = sourceCollection.Parent.Id;
                note.ObjectClassId = sourceCollection.Parent.ClassId;
            }
        }
    }
}
