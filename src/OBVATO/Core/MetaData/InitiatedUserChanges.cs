/*
 * Groups two InitiatedUserChange records as metadata and relays their changes upward. Any property
 * change on either child is re-raised on this object under the child's property name, so listeners
 * here learn of nested edits, such as a NumTries increment, without subscribing to the children
 * themselves.
 */
using System.ComponentModel;

namespace OBVATO.Core.MetaData
{
    public class InitiatedUserChanges : BaseMetaData
    {
        #region Fields
        private InitiatedUserChange m_PasswordChanges;
        private InitiatedUserChange m_UsernameChanges;
        #endregion

        #region Properties
        public InitiatedUserChange PasswordChanges
        {
            get { return m_PasswordChanges; }
            set
            {
                if (m_PasswordChanges != value)
                {
                    // Detaching from the outgoing child before replacing it stops its later edits
                    // from still raising notifications on this object, and drops that child's
                    // handler that references this object.
                    if (m_PasswordChanges != null)
                    {
                        m_PasswordChanges.PropertyChanged -= PasswordChanges_Changed;
                    }
                    m_PasswordChanges = value;
                    if (m_PasswordChanges != null)
                    {
                        m_PasswordChanges.PropertyChanged += PasswordChanges_Changed;
                    }
                    NotifyPropertyChanged("PasswordChanges");
                }
            }
        }

        /// <summary>
        /// The child's own property name in e is dropped; listeners only learn that PasswordChanges
        /// changed, not which of its properties did.
        /// </summary>
        private void PasswordChanges_Changed(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("PasswordChanges");
        }

        public InitiatedUserChange UsernameChanges
        {
            get { return m_UsernameChanges; }
            set
            {
                if (m_UsernameChanges != value)
                {
                    if (m_UsernameChanges != null)
                    {
                        m_UsernameChanges.PropertyChanged -= UsernameChanges_Changed;
                    }
                    m_UsernameChanges = value;
                    if (m_UsernameChanges != null)
                    {
                        m_UsernameChanges.PropertyChanged += UsernameChanges_Changed;
                    }
                    NotifyPropertyChanged("UsernameChanges");
                }
            }
        }

        private void UsernameChanges_Changed(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("UsernameChanges");
        }
        #endregion
    }
}
