/*
 * Holds a dated text note attached to any object through the pair of its class id and id, saved
 * through DANote. The owner constructor copies that pair from the owner and uses the owner's
 * context when no context is given.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A dated note about an object of any class (ObjectClassId, ObjectId).
    /// </summary>
    public class Note : BusinessObject
    {
        public Note(Context context = null) : base(context)
        {
        }

        public Note(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Note(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new note about the object, dated now.
        /// </summary>
        public Note(BusinessObject owner, Context context = null) : base(context ?? owner?.Context)
        {
            // With a null owner the note has no target, and ObjectClassId and ObjectId stay unset.
            if (owner != null)
            {
                ObjectClassId = owner.ClassId;
                ObjectId = owner.Id;
            }
            // DateTime.Now gives local time with the time of day, not UTC.
            Date = DateTime.Now;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DANote(Context.Storage);
        }

        public override string ToString()
        {
            // Never returns null, so a note with no text shows as an empty string.
            return Value ?? string.Empty;
        }

        public int ObjectClassId
        {
            // A null attribute reads as 0 through Convert.ToInt32.
            get { return Convert.ToInt32(Attributes[NoteAttributes.ObjectClassId]); }
            set { SetAttribute(NoteAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[NoteAttributes.ObjectId]); }
            set { SetAttribute(NoteAttributes.ObjectId, value); }
        }

        public DateTime? Date
        {
            // A stored value that is not a DateTime reads as null.
            get { return Attributes[NoteAttributes.Date] as DateTime?; }
            set { SetNullableAttribute(NoteAttributes.Date, value); }
        }

        public string Value
        {
            get { return Attributes[NoteAttributes.Value] as string; }
            set { SetAttribute(NoteAttributes.Value, value); }
        }
    }
}
