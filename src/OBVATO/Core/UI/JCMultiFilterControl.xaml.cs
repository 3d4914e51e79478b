/*
 * Edits a MultiFilter that arrives as the DataContext through three button handlers, which remove
 * one FilterItem, add an item, or clear all items. Removal and clearing act on the MultiFilter
 * directly, while adding is left to the bindable AddItemCommand. After each change, every handler
 * passes the same MultiFilter to SaveMultiFilterItemsCommand so the host can persist it. Both
 * commands are dependency properties that can be set by binding, and a null command or one whose
 * CanExecute returns false is skipped without error.
 */
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.Filter;
using System.Windows.Controls;
using OBVATO.Core.Managers.Buffer;

namespace OBVATO.Core.UI
{
    public partial class JCMultiFilterControl : JCCoreControl
    {
        #region Constructors

        public JCMultiFilterControl()
        {
            this.InitializeComponent();
        }

        #endregion
        #region Events

        #region EventHandling


        private void JCMultiFilterControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        // button commands


        public static readonly DependencyProperty AddItemCommandProperty = DependencyProperty.Register(
            "AddItemCommand",
            typeof (ICommand),
            typeof (JCMultiFilterControl));

        /// <summary>
        /// Registered without metadata, so the default value is null, and every handler checks for
        /// null before using the command.
        /// </summary>
        public static readonly DependencyProperty SaveMultiFilterItemsCommandProperty =
            DependencyProperty.Register(
                "SaveMultiFilterItemsCommand",
                typeof (ICommand),
                typeof (JCMultiFilterControl));


        /// <summary>
        /// Removes the clicked row's FilterItem from the MultiFilter, then hands the MultiFilter to
        /// the save command.
        /// </summary>
        private void PART_RemoveItemBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button inherits its row's FilterItem as DataContext, and the as-casts yield null
            // for any other context, which skips the removal.
            var fi = (sender as FrameworkElement).DataContext as FilterItem;
            var mf = DataContext as MultiFilter;

            if (mf != null && fi != null)
            {
                mf.Remove(fi);
            }

            // Saving runs even when nothing was removed, and mf may be null here, in which case
            // CanExecute receives null as given.
            if (SaveMultiFilterItemsCommand != null && SaveMultiFilterItemsCommand.CanExecute(mf))
            {
                SaveMultiFilterItemsCommand.Execute(mf);
            }
        }


        /// <summary>
        /// Provides an ICommand to original MultiFilter
        /// </summary>
        public ICommand AddItemCommand
        {
            get { return GetValue(AddItemCommandProperty) as ICommand; }
            set { SetValue(AddItemCommandProperty, value); }
        }

        /// <summary>
        /// Provides possibility to save current instance of Multifilter
        /// </summary>
        public ICommand SaveMultiFilterItemsCommand
        {
            get { return GetValue(SaveMultiFilterItemsCommandProperty) as ICommand; }
            set { SetValue(SaveMultiFilterItemsCommandProperty, value); }
        }

        /// <summary>
        /// Adding is delegated to the bound command, which receives the MultiFilter as its
        /// parameter, so this control never creates a FilterItem itself.
        /// </summary>
        private void AddMultiFilterItemBtn_Click(object sender, RoutedEventArgs e)
        {
            var mf = DataContext as MultiFilter;

            // mf is null when the DataContext is not a MultiFilter, and the command decides
            // through CanExecute whether it accepts that.
            if (AddItemCommand != null && AddItemCommand.CanExecute(mf))
            {
                AddItemCommand.Execute(mf);
            }

            // Runs after AddItemCommand, so the save sees whatever the add command changed in mf.
            if (SaveMultiFilterItemsCommand != null && SaveMultiFilterItemsCommand.CanExecute(mf))
            {
                SaveMultiFilterItemsCommand.Execute(mf);
            }
        }


        private void ClearMultiFilterItemBtn_Click(object sender, RoutedEventArgs e)
        {
            var multiFilter = DataContext as MultiFilter;
            if (multiFilter != null)
            {
                multiFilter.Clear();
            }

            // The same save step as in the other handlers, so a cleared filter is passed on as an
            // empty MultiFilter.
            if (SaveMultiFilterItemsCommand != null && SaveMultiFilterItemsCommand.CanExecute(multiFilter))
            {
                SaveMultiFilterItemsCommand.Execute(multiFilter);
            }
        }

        #endregion

        #endregion


        
    }
}
