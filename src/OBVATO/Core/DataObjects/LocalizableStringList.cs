using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The entries of one string list (its descriptor's type), system and user entries, loaded
    /// from and saved to the list tables; the change tracker tells Save what was added, changed or
    /// removed.
    /// </summary>
    public class LocalizableStringList : ObservableItemCollection<LocalizableString>
    {
        /// <summary>
        /// Which entries to load: the system ones, the user ones or both (a combination of flags).
        /// </summary>
        [Flags]
        public enum LoadOption
        {
            SystemOnly = 1,
            UserOnly = 2,
            Both = SystemOnly | UserOnly
        }

        private readonly StringListDescriptor m_Descriptor;
        private readonly Context m_Context;
        private readonly ChangeTracker m_ChangeTracker;
        private Logger m_Logger;
        private LoadOption m_LoadOption = LoadOption.Both;

        public LocalizableStringList(StringListDescriptor descriptor, Context context = null)
        {
            m_Descriptor = descriptor;
            m_Context = context ?? Contexts.Instance.CurrentContext;
            m_ChangeTracker = new ChangeTracker(this);
            if (m_Context != null && m_Context.IsReadOnly)
                m_ChangeTracker.Disable();
            m_ChangeTracker.RegisterCollectionMember(this);
            m_ChangeTracker.Start();
        }

        public StringListDescriptor Descriptor
        {
            get { return m_Descriptor; }
        }

        public Context Context
        {
            get { return m_Context; }
        }

        public bool IsDefaultRank
        {
            get { return m_Descriptor != null && m_Descriptor.IsDefaultRank; }
        }

        internal ChangeTracker Tracker
        {
            get { return m_ChangeTracker; }
        }

        /// <summary>
        /// Whether entries were added, changed or removed since the list was read or saved.
        /// </summary>
        public bool IsDirty
        {
            get { return m_ChangeTracker.HasChanged(); }
        }

        /// <summary>
        /// Runs the rules of every entry (all of them, so each one holds its messages) and tells
        /// whether they all pass.
        /// </summary>
        public bool IsValid()
        {
            bool valid = true;
            foreach (LocalizableString item in this)
                valid &= item.ValidationManager.Validate(true);
            return valid;
        }

        /// <summary>
        /// The entry of that id (or system id); null when the list has none.
        /// </summary>
        public LocalizableString GetLocalizableString(int id, bool useSystemId = false, bool logMissing = false)
        {
            LocalizableString result = useSystemId ? this.FirstOrDefault(x => x.IsSystem && x.SystemId == id) : this.FirstOrDefault(x => x.Id == id);
            if (result == null && logMissing)
                Log.Warn($"StringList {m_Descriptor?.TypeName}: no entry with {(useSystemId ? "system id" : "id")} {id}");
            return result;
        }

        /// <summary>
        /// The first entry whose text in that language is the value (case ignored).
        /// </summary>
        public LocalizableString GetLocalizableString(string value, string language)
        {
            return this.FirstOrDefault(x => string.Equals(x[language], value, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// The type name of the list that holds the sub-entries of one entry.
        /// </summary>
        public string GetSubTypename(int parentId)
        {
            return $"{m_Descriptor.TypeName}_{parentId}";
        }

        /// <summary>
        /// Reads the list again from the database, with the entries last asked for.
        /// </summary>
        public Status Refresh()
        {
            return Load(m_LoadOption);
        }

        public Status Load(LoadOption loadOption = LoadOption.Both)
        {
            m_LoadOption = loadOption;
            if (m_Context?.Storage == null)
            {
                Log.Error("storage not defined!");
                return Status.UnknownError;
            }

            m_ChangeTracker.Stop();
            Clear();
            Status status = new DALocalizableStringList(m_Context.Storage).Load(this, loadOption);
            m_ChangeTracker.Clear();
            m_ChangeTracker.Start();
            return status;
        }

        /// <summary>
        /// Writes the added, changed and removed entries; nothing when nothing changed.
        /// </summary>
        public Status Save()
        {
            if (!m_ChangeTracker.HasChanged())
                return Status.Success;
            if (m_Context?.Storage == null)
            {
                Log.Error("storage not defined!");
                return Status.UnknownError;
            }

            Status status = new DALocalizableStringList(m_Context.Storage).Save(this, false);
            if (status == Status.Success)
            {
                m_ChangeTracker.Clear();
                foreach (LocalizableString item in this)
                    item.ResetTracker();
            }
            return status;
        }

        private Logger Log
        {
            get
            {
                if (m_Logger == null)
                    m_Logger = Logger.GetLogger("OBVATO.Core.DataObjects.LocalizableStringList");
                return m_Logger;
            }
        }
    }
}
