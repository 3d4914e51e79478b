/*
 * Once loaded, the control labels its note preview "Notes" or "Notes (n)", using the item count of
 * the bound note collection.
 */
using System.Dynamic;
using System.Windows;

using OBVATO.Core.UI;
using OBVATO.Business.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for NoteCollectionPreviewControl.xaml
    /// </summary>
    public partial class NoteCollectionPreviewControl : JCCoreControl
    {
        public NoteCollectionPreviewControl()
        {
            InitializeComponent();
            // The label is computed once, on Loaded, and later collection changes do not update
            // it.
            this.Loaded += NoteCollectionPreviewControl_Loaded;
        } 
        private void NoteCollectionPreviewControl_Loaded(object sender, RoutedEventArgs e)
        {
            var label= this.FindName("Label") as JCLabeledContent;
            if ((label!=null) &&(this.DataContext is JCNoteCollectionModel))
            {
                int c = ((this.DataContext as JCNoteCollectionModel) as JCCollectionView).Collection.Count;
                // Counts of 0 or 1 leave the bare label; for example, 3 gives "Notes (3)".
                if (c>1)
                {
                    label.Label =$"Notes ({c})";
                    return;
                }
                label.Label =$"Notes";
            }
        }
    }
}
