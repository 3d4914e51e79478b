/*
 * Carries three boolean flags for a tax posting as metadata. Each setter stores the new value and
 * raises a change notification named after its property only when the value actually changes, so
 * reassigning the same value is silent.
 */
namespace OBVATO.Core.MetaData
{
    public class GLPostingTaxMetaData : BaseMetaData
    {
        #region Fields

        /// <summary>
        /// All three fields start false, so assigning false to a new instance stores nothing and
        /// raises no notification.
        /// </summary>
        private bool m_ExcludeTPS;
        private bool m_ExcludeTVQ;
        private bool m_IsAdjustment;
        #endregion


        #region Properties
        public bool ExcludeTPS
        {
            get
            {
                return this.m_ExcludeTPS;
            }
            set
            {
                if (this.m_ExcludeTPS != value)
                {
                    this.m_ExcludeTPS = value;
                    this.NotifyPropertyChanged("ExcludeTPS");
                }
            }
        }

        public bool ExcludeTVQ
        {
            get
            {
                return this.m_ExcludeTVQ;
            }
            set
            {
                if (this.m_ExcludeTVQ != value)
                {
                    this.m_ExcludeTVQ = value;
                    this.NotifyPropertyChanged("ExcludeTVQ");
                }
            }
        }

        public bool IsAdjustment
        {
            get
            {
                return this.m_IsAdjustment;
            }
            set
            {
                if (this.m_IsAdjustment != value)
                {
                    this.m_IsAdjustment = value;
                    this.NotifyPropertyChanged("IsAdjustment");
                }
            }
        }

        #endregion
    }
}
