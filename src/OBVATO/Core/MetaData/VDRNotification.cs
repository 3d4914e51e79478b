/*
 * Holds one boolean Notify flag as metadata, starting false; the setter stores the value and
 * raises a change notification only when the flag actually flips.
 */
namespace OBVATO.Core.MetaData
{
    public class VDRNotification : BaseMetaData
    {
        #region Fields
        private bool m_Notify;
        #endregion

        #region Properties
        public bool Notify
        {
            get
            {
                return this.m_Notify;
            }
            set
            {
                if (this.m_Notify != value)
                {
                    this.m_Notify = value;
                    NotifyPropertyChanged("Notify");
                }
            }
        }
        #endregion
    }
}
