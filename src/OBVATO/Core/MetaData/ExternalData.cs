/*
 * Holds a single string payload as metadata, raising a Data change notification only when a
 * different value is assigned.
 */
namespace OBVATO.Core.MetaData
{
    public class ExternalData : BaseMetaData
    {
        #region Fields
        private string m_Data;
        #endregion

        #region Properties
        public string Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                // Comparison is by string value, and null and an empty string count as different.
                if(m_Data != value)
                {
                    m_Data = value;
                    NotifyPropertyChanged("Data");
                }
            }
        }
        #endregion
    }
}
