/*
 * Holds a collection of MatterInvoiceEmail items as metadata and turns every Changed event from
 * that collection into a ConfirmationEmails change notification on this object.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class PPAMetaData : BaseMetaData
    {
        #region Fields
        private ObservableItemCollection<MatterInvoiceEmail> m_ConfirmationEmails;
        #endregion

        #region Properties
        public ObservableItemCollection<MatterInvoiceEmail> ConfirmationEmails
        {
            get
            {
                // Creating and subscribing on first read means even a never-assigned collection
                // forwards its Changed events once someone has read it.
                if (this.m_ConfirmationEmails == null)
                {
                    this.m_ConfirmationEmails = new ObservableItemCollection<MatterInvoiceEmail>();
                    this.m_ConfirmationEmails.Changed += new System.EventHandler(m_ConfirmationEmails_Changed);
                }
                return this.m_ConfirmationEmails;
            }
            set
            {
                if (this.m_ConfirmationEmails != value)
                {
                    if (this.m_ConfirmationEmails != null)
                    {
                        // A freshly built delegate still removes the earlier subscription, because
                        // delegate equality compares target and method, not the delegate instance.
                        this.m_ConfirmationEmails.Changed -= new System.EventHandler(m_ConfirmationEmails_Changed);
                    }
                    this.m_ConfirmationEmails = value;
                    if (this.m_ConfirmationEmails != null)
                    {
                        this.m_ConfirmationEmails.Changed += new System.EventHandler(m_ConfirmationEmails_Changed);
                    }
                    this.NotifyPropertyChanged("ConfirmationEmails");
                }
            }
        }
        #endregion

        #region Handler Methods

        /// <summary>
        /// Edits inside the collection are reported under the same property name as replacing the
        /// whole collection.
        /// </summary>
        private void m_ConfirmationEmails_Changed(object sender, System.EventArgs e)
        {
            this.NotifyPropertyChanged("ConfirmationEmails");
        }
        #endregion
    }
}
