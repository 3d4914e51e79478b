/*
 * Presents a collection of addresses as a modal picker with two columns, address type and
 * formatted address. Show opens the picker in an empty window whose height fits its content.
 * Opening an item closes that window with true, and that closing value is what Show returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.Types;

namespace OBVATO.Core.UI
{
    public class JCAddressChoiceCollectionModel : JCAddressCollectionModel
    {
        public JCAddressChoiceCollectionModel(ObservableCollection<Address> collection, Boolean showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            this.ModelUniqueTag = "JCAddressChoiceCollectionModel";

            // Discards the columns the base constructor defined, so the grid shows only the two
            // added below.
            this.ColumnDefinitions.Clear();
            // The type column is an editable string list filled from GetListTypeName, and it
            // validates on error.
            this.ColumnDefinitions.Add(new JCStringListColumnDefinition(UIStrings.AddressType, "Type", this.GetListTypeName(), String.Empty, true, true) { Width = 150, ValidateOnError = true });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "FormatedAddress", true, false) { Width = 0, IsReadOnly = true });
        }

        /// <summary>
        /// Shows modally; true only when the window closed with true (an address was picked), false
        /// when it was closed or cancelled.
        /// </summary>
        public bool Show()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as Style;
            window.SizeToContent = System.Windows.SizeToContent.Height;
            return ContainerManager.ShowModal(window, this.Title, this.ControlView, this);
        }

        /// <summary>
        /// Opening an item confirms the choice: closing the container with true makes the pending
        /// ShowModal call in Show return true.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            ContainerManager.CloseContainer(true);
        }
    }
}
