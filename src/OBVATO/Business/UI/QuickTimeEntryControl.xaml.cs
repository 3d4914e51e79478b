/*
 * Puts keyboard focus on the first input of a quick time entry form when it loads and again after
 * each save. While loaded, it listens to the OnSave and OnSaveAndContinue events of the
 * QuickTimeEntryView found in DataContext. It removes those handlers on unload, so the view stops
 * calling back into a control that is no longer shown.
 */
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for QuickTimeEntryControl.xaml
    /// </summary>
    public partial class QuickTimeEntryControl : JCCoreControl
    {
        public QuickTimeEntryControl()
        {
            this.InitializeComponent();
            this.Loaded += QuickTimeEntryControl_Loaded;
            this.Unloaded += QuickTimeEntryControl_Unloaded;
        }

        private void QuickTimeEntryControl_Loaded(object sender, RoutedEventArgs e)
        {
            QuickTimeEntryView view = DataContext as QuickTimeEntryView;

            if (view != null)
            {
                view.OnSave += view_TimeEntryAdded;
                view.OnSaveAndContinue += view_TimeEntryAdded;
            }

            this.StartInput();
        }

        private void QuickTimeEntryControl_Unloaded(object sender, RoutedEventArgs e)
        {
            QuickTimeEntryView view = DataContext as QuickTimeEntryView;

            if (view != null)
            {
                view.OnSave -= view_TimeEntryAdded;
                view.OnSaveAndContinue -= view_TimeEntryAdded;
            }
        }

        private void view_TimeEntryAdded(object sender, TimeEntryModel e)
        {
            this.StartInput();
        }

        public void StartInput()
        {
            // IsVisible is false when the employee selector is collapsed or hidden, and focus then
            // goes to the matter selector.
            if (PART_EmployeeSelection.IsVisible)
            {
                PART_EmployeeSelection.Focus();
            }
            else
            {
                PART_MatterSelection.Focus();
            }
        }
    }
}
