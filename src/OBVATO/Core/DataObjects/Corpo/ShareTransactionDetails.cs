/*
 * Holds the details of a share transaction as two lists: free-form string key/value items and the
 * source items of a multi-share conversion. Both lists stay null until a caller assigns them, and
 * callers read and write them through the properties.
 */
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OBVATO.Core.DataObjects.Corpo
{
    public class ShareTransactionDetails : INotifyPropertyChanged
    {
        #region MemberVariables

        /// <summary>
        /// A list of pairs rather than a dictionary, so duplicate keys are allowed and kept in
        /// insertion order.
        /// </summary>
        List<KeyValuePair<string, string>> m_Items;
        List<MultiShareConversionSourceItem> m_MultiShareConversionSourceItems;

        #endregion

        #region Constructors

        public ShareTransactionDetails()
        {
        }

        #endregion

        #region Properties
        public List<KeyValuePair<string, string>> Items
        {
            get
            {
                return m_Items;
            }
            set
            {
                // The comparison is by reference, so assigning the same list instance again
                // changes nothing.
                if (m_Items != value)
                {
                    m_Items = value;
                }
            }
        }

        public List<MultiShareConversionSourceItem> MultiShareConversionSourceItems
        {
            get
            {
                return m_MultiShareConversionSourceItems;
            }
            set
            {
                if (m_MultiShareConversionSourceItems != value)
                {
                    m_MultiShareConversionSourceItems = value;
                }
            }
        }

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no argument is
        /// passed.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
