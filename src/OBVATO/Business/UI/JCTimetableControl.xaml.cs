/*
 * Code-behind for a timetable view that, once loaded, focuses its first field only when the bound
 * model's data is new.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public partial class JCTimetableControl
    {
        public JCTimetableControl()
        {
            InitializeComponent();
            this.Loaded += JCTimetableControl_Loaded;
        }

        private void JCTimetableControl_Loaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as JCTimetableModel;
            // Existing records, or a context that is not a JCTimetableModel, get no automatic
            // focus.
            if (model != null && model.Data.IsNew)
            {
                FirstFocus.Focus();
            }
        }
    }
}
