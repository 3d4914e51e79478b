using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Collection view of the notes attached to a business object.
    /// </summary>
    public class JCNoteCollectionModel : JCBusinessObjectCollectionView<Note>
    {
        private ICSRHandler m_CSRHandler;
        /// <summary>
        /// Call the base constructor with a delete method, and set the column name and widths.
        /// </summary>
        /// <param name="collection">A collection of Note objects</param>
        /// <param name="context">Context used to create a new note</param>
        /// <param name="showSaveCancel">Show save/cancel buttons on the view (default false)</param>
        public JCNoteCollectionModel(ObservableCollection<Note> collection, bool showSaveCancel = false, Context context = null)
            : base(collection, showSaveCancel, context)
        {
            ModelUniqueTag = "JCNoteCollectionModel";

            // The text column is created with width zero, while the date column gets a fixed 150.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.NoteText, "Value", true, true) { Width = 0 });
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.NoteDate, "Date", Context) { Width = 150 });
            AddRemoveItemCommand();
        }

        /// <summary>
        /// Creates our default new Note item based on the parent of the collection.
        /// </summary>
        /// <param name="parameter">No parameter is used.</param>
        /// <returns>A new note bound to the context, parent of the collection, and date.</returns>
        protected override object CreateNewItem(object parameter)
        {
            //Get the parent and create the Note return item.
            return new Note(Notes.Parent, this.Context) { Date = DateTime.Now };
        }

        /// <summary>
        /// Gets the Note Collection.
        /// </summary>
        private NoteCollection Notes
        {
            get { return Collection as NoteCollection; }
        }

        /// <summary>
        /// Returns the most recent Note in the collection.
        /// </summary>
        public Note MoreRecentNote
        {
            get
            {
                // Returns null when there are no notes; when dates tie, the order in the
                // collection decides.
                return Notes.OrderByDescending(x => x.Date).FirstOrDefault();
            }
        }

        /// <summary>
        /// Must be non-empty to be used as a custom filter. 
        /// </summary>
        public override string Name
        {
            get
            {
                return UIStrings.NotesTitle;
            }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

    }
}
