using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class NoteCreator : Singleton<NoteCreator>, IBusinessObjectCreator<Note>
    {
        /// <summary>
        /// The note read by id; null when it cannot be read.
        /// </summary>
        public Note Create(int id, Context context)
        {
            Note note = new Note(id, context);
            return note.Load() == Status.Success ? note : null;
        }

        public Note Create(JCAttributeCollection attributes, Context context)
        {
            return new Note(attributes, context);
        }
    }
}
