/*
 * Shows the notes of a collection model as an editable list on top of the shared business object
 * collection view. Each added note is stamped with the current time. Items are identified by their
 * NoteModel Id, and the collection's errors come back as a bulleted list.
 */
using System;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;

namespace OBVATO.Business.UI
{
    public class NoteCollectionView : BusinessObjectCollectionView
    {
        public NoteCollectionView(NoteCollectionModel notes, Context context = null, JCContainerManager containerManager = null) : base(notes, context, containerManager)
        {
            
        }

        protected override void ExecuteAddItem(object parameter)
        {
            AddItem(new NoteModel(new Note(Context) { Date = DateTime.Now }));
        }

        protected override object GetId(object item)
        {
            // Anything that is not a NoteModel gets the id 0.
            NoteModel note = item as NoteModel;
            if (note != null)
                return note.Id;

            return 0;
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            // Returns null when the underlying collection is not a NoteCollectionModel. Otherwise
            // each error is prefixed with a bullet.
            if (Notes != null)
                return Notes.GetCollectionErrorMsg("  • ", errorLvl);

            return null;
        }

        protected NoteCollectionModel Notes { get { return Collection as NoteCollectionModel; } }

        public ICSRHandler CSRHandler { get; set; }

    }
}
