/*
 * Turns a combo box pick into an add command: when the drop-down closes, the chosen entry goes to
 * the add command of the view model held in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCClassificationItemDependenciesCollectionControl.xaml
    /// </summary>
    public partial class JCClassificationItemDependenciesCollectionControl : JCCoreControl
    {
        #region Constructors
        public JCClassificationItemDependenciesCollectionControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void PART_AddNewItem_DropDownClosed(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBox;

            var viewModel = DataContext as JCClassificationItemDependenciesCollectionModel;

            // With a wrong sender or DataContext type nothing runs and the selection stays.
            if (comboBox != default(ComboBox) && viewModel != default(JCClassificationItemDependenciesCollectionModel))
            {
                if (comboBox.SelectedItem != default(object) && viewModel.AddItemCommand.CanExecute(comboBox.SelectedItem))
                {
                    viewModel.AddItemCommand.Execute(comboBox.SelectedItem);
                }

                // Cleared even when the command refused the item, so the box is empty again for
                // the next pick.
                comboBox.SelectedItem = default(object);
            }
        }


        #endregion
    }
}
