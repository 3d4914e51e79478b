/*
 * Code-behind for a JCCoreControl view that turns a pick in a combo box into a call of
 * AddItemCommand on its WebClassificationItemLinksView data context, then clears the pick; it also
 * keeps a named logger created on first use.
 */
using System;
using System.Windows.Controls;

using OBVATO.Core.UI;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.UI
{
    public partial class WebDocPartsControl : JCCoreControl
    {
        Logger m_logger;

        public WebDocPartsControl()
        {
            InitializeComponent();
        }

        private void PART_AddNewItem_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            WebClassificationItemLinksView itemView = this.DataContext as WebClassificationItemLinksView;
            // If the sender is not a ComboBox or the DataContext is not a
            // WebClassificationItemLinksView, closing the drop-down does nothing.
            if (cmb != null && itemView != null)
            {
                itemView.AddItemCommand.Execute(cmb.SelectedItem);

                // Resetting the selection leaves the combo box empty after each add; a later close
                // without a new pick then passes null to AddItemCommand.
                cmb.SelectedItem = null;
            }
        }

        private Logger Log
        {
            get
            {
                // The logger is fetched on the first read of Log and cached in m_logger for every
                // later read.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("WebDocPartsControl");
                }

                return m_logger;
            }
        }
    }
}
