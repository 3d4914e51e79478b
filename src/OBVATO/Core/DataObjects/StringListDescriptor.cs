/*
 * Holds the identity and flags of a named string list, and can save its default-rank flag. The two
 * shorter constructors chain to the full one and supply id 0, with the first also giving a null
 * display name and false flags. UpdateIsDefautRank writes the current IsDefaultRank for the
 * current Id inside a transaction. When the result is not success, it asks the string manager to
 * reset the list for TypeName.
 */
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System;
using System.ComponentModel;

namespace OBVATO.Core.DataObjects
{
    public class StringListDescriptor : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the type name and timestamp are given, so Id is 0, DisplayName is null and every
        /// flag is false.
        /// </summary>
        public StringListDescriptor(string typeName, DateTime? modifiedOn) : this(typeName, null, false)
        {
            ModifiedOn = modifiedOn;
        }
        public StringListDescriptor(string typeName, LocalizableString displayName, bool isSystemOnly, bool hasSubstringList = false, bool isDefaultOrder = false) : this(0, typeName, displayName, isSystemOnly, hasSubstringList, isDefaultOrder) { }
        public StringListDescriptor(int id, string typeName, LocalizableString displayName, bool isSystemOnly, bool hasSubstringList, bool isDefaultOrder)
        {
            m_id = id;
            m_typeName = typeName;
            m_displayName = displayName;
            m_isSystemOnly = isSystemOnly;
            m_hasSubStringList = hasSubstringList;
            m_IsDefaultRank = isDefaultOrder;
        }
        public int Id { get { return m_id; } set { m_id = value; } }
        public string TypeName { get { return m_typeName; } }
        public LocalizableString DisplayName { get { return m_displayName; } set { m_displayName = value; } }
        public bool IsSystemOnly { get { return m_isSystemOnly; } }
        public bool HasSubStringList { get { return m_hasSubStringList; } }
        public bool IsDefaultRank { get { return m_IsDefaultRank; } set { m_IsDefaultRank = value; } }
        public DateTime? ModifiedOn { get { return m_ModifiedOn; } internal set { m_ModifiedOn = value; } }
        /// <summary>
        /// Uses the in-memory IsDefaultRank and Id, so set both before calling.
        /// </summary>
        public Status UpdateIsDefautRank(Context context)
        {

            var da = new DAStringListDescriptors(context.Storage);
            var dbReference = context.Storage.NewReference();
            var status = Status.Success;
            try
            {
                dbReference.Open(false);
                dbReference.BeginTransaction();
                status = da.UpdateIsDefautRank(IsDefaultRank, Id);
                // The update's status is passed to EndTransaction, so ending the transaction sees
                // whether the write succeeded.
                dbReference.EndTransaction(status);
                dbReference.Close();

            }
            catch (Exception ex)
            {
                // An exception from opening, beginning the transaction or updating replaces status
                // with what the closing call returns, so the reset check below still runs.
                status = dbReference.Close(ex);
            }
            // Any result other than success resets the string manager's list for this TypeName.
            if (status != Status.Success)
                Singleton<LocalizableStringManager>.Instance.ResetStringList(TypeName, context);
            return status;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check skips raising when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private DateTime? m_ModifiedOn;
        private string m_typeName;
        private LocalizableString m_displayName;
        private bool m_isSystemOnly;
        private int m_id;
        private bool m_hasSubStringList;
        private bool m_IsDefaultRank;
    }
}
