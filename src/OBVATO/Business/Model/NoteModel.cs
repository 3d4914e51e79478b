using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model object for note data or notes.
    /// </summary>
    public class NoteModel : BusinessObjectModel
    {
        /// <summary>
        /// Cached cast of Data. It is reset in DetachData.
        /// </summary>
        private Note m_Note;

        /// <summary>
        /// Builds a new instance of the NoteModel class using a note as the
        /// source note.
        /// </summary>
        /// <param name="note">The note data to work with.</param>
        public NoteModel(Note note)
            : base(note)
        {
        }

        /// <summary>
        /// Gets or sets the note value.
        /// </summary>
        public string Value
        {
            // Assumes Data is a Note. A null Note throws here.
            get { return Note.Value; }
            set
            {
                if (Note.Value != value)
                {
                    Note.Value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the note date.
        /// </summary>
        public DateTime? Date
        {
            get { return Note.Date; }
            set
            {
                if (Note.Date != value)
                {
                    Note.Date = value;
                    NotifyPropertyChanged("Date");
                }
            }
        }

        /// <summary>
        /// After a new note is attached, both properties are announced so bindings refresh.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();

            NotifyPropertyChanged("Value");
            NotifyPropertyChanged("Date");
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_Note = null;
        }

        /// <summary>
        /// Internal so that NoteCollectionModel can map a model back to its source note.
        /// </summary>
        internal Note Note
        {
            get
            {
                if (m_Note == null)
                {
                    m_Note = Data as Note;
                }
                return m_Note;
            }
        }

    }

}
