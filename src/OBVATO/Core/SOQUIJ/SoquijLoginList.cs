/*
 * A list of logins wrapped in metadata that reports its changes; Data is never null when read,
 * because an empty list is created on first access.
 */
using OBVATO.Core;
using System.Collections.Generic;

namespace OBVATO.Core.SOQUIJ
{
    /// <summary>
    /// The service logins of the firm's users, kept as one module setting (SOQUIJLogins).
    /// </summary>
    public class SoquijLoginList : BaseMetaData
    {
        private List<JCSoquijLogin> m_Data;

        public SoquijLoginList()
        {
        }

        public SoquijLoginList(List<JCSoquijLogin> logins)
        {
            m_Data = logins;
        }

        public List<JCSoquijLogin> Data
        {
            get
            {
                if (m_Data == null)
                    m_Data = new List<JCSoquijLogin>();
                return m_Data;
            }
            set
            {
                // The check compares references, so assigning the same list again or changing its
                // contents raises no notification.
                if (m_Data != value)
                {
                    m_Data = value;
                    NotifyPropertyChanged(nameof(Data));
                }
            }
        }
    }
}
