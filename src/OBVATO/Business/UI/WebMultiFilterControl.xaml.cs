/*
 * Code-behind for a JCCoreControl view that edits the Items of a MultiFilterViewModel set as its
 * DataContext. The host supplies two commands through dependency properties: AddItemCommand
 * handles adding and SaveMultiFilterItemsCommand receives the list afterwards. Each of the three
 * button handlers first changes the list, by removing one row, adding through the command or
 * clearing it. It then runs the save command with the same view model, if that command is set and
 * CanExecute allows it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

using OBVATO.Core.UI;
using OBVATO.WebApi.Client;

namespace OBVATO.Business.UI
{
    public partial class WebMultiFilterControl : JCCoreControl
    {
        /// <summary>
        /// Registered without metadata, so the value is null until the host binds or sets a
        /// command; the handlers check for null before calling it.
        /// </summary>
        public static readonly DependencyProperty AddItemCommandProperty = DependencyProperty.Register(
                                        "AddItemCommand",
                                        typeof(ICommand),
                                        typeof(WebMultiFilterControl));

        public ICommand AddItemCommand
        {
            get { return (ICommand)GetValue(AddItemCommandProperty); }
            set { SetValue(AddItemCommandProperty, value); }
        }

        /// <summary>
        /// Also defaults to null; every handler calls it last, after its change to Items, so the
        /// save sees the updated list.
        /// </summary>
        public static readonly DependencyProperty SaveMultiFilterItemsCommandProperty = DependencyProperty.Register(
                                        "SaveMultiFilterItemsCommand",
                                        typeof(ICommand),
                                        typeof(WebMultiFilterControl));

        public ICommand SaveMultiFilterItemsCommand
        {
            get { return (ICommand)GetValue(SaveMultiFilterItemsCommandProperty); }
            set { SetValue(SaveMultiFilterItemsCommandProperty, value); }
        }

        public WebMultiFilterControl()
        {
            InitializeComponent();
        }

        private void PART_RemoveItemBtn_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the row's MultiFilterItemViewModel, while this
            // control's DataContext is the whole MultiFilterViewModel; either cast gives null on a
            // type mismatch.
            MultiFilterItemViewModel selectedItem = (sender as FrameworkElement).DataContext as MultiFilterItemViewModel;
            MultiFilterViewModel multiFilterItem = (this as FrameworkElement).DataContext as MultiFilterViewModel;
            if (multiFilterItem != null && selectedItem != null)
            {
                multiFilterItem.Items.Remove(selectedItem);
            }

            // The save is attempted even when nothing was removed, and then receives whatever the
            // DataContext cast produced, possibly null.
            if (SaveMultiFilterItemsCommand != null && SaveMultiFilterItemsCommand.CanExecute(multiFilterItem))
            {
                SaveMultiFilterItemsCommand.Execute(multiFilterItem);
            }
        }

        private void AddMultiFilterItemBtn_Click(object sender, RoutedEventArgs e)
        {
            MultiFilterViewModel multiFilterItem = (this as FrameworkElement).DataContext as MultiFilterViewModel;
            // The view model goes to the command even when the cast gave null; CanExecute decides
            // whether that argument is accepted.
            if (AddItemCommand != null && AddItemCommand.CanExecute(multiFilterItem))
            {
                AddItemCommand.Execute(multiFilterItem);
            }

            if (SaveMultiFilterItemsCommand != null && SaveMultiFilterItemsCommand.CanExecute(multiFilterItem))
            {
                SaveMultiFilterItemsCommand.Execute(multiFilterItem);
            }
        }

        private void ClearMultiFilterItemBtn_Click(object sender, RoutedEventArgs e)
        {
            MultiFilterViewModel multiFilterItem = (this as FrameworkElement).DataContext as MultiFilterViewModel;
            if (multiFilterItem != null)
            {
                // Entries whose Id is "-1" survive a clear: with Ids "-1", "5" and "7", only the
                // "-1" entry remains. ToList copies the matches first, so removing from Items does
                // not change the sequence being enumerated.
                foreach (var item in multiFilterItem.Items.Where(x => x.Id != "-1").ToList())
                {
                    multiFilterItem.Items.Remove(item);
                }
            }

            // As in the other handlers, the save runs after the change and also runs when the
            // DataContext was not a MultiFilterViewModel.
            if (SaveMultiFilterItemsCommand != null && SaveMultiFilterItemsCommand.CanExecute(multiFilterItem))
            {
                SaveMultiFilterItemsCommand.Execute(multiFilterItem);
            }
        }
    }
}
