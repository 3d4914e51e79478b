/*
 * Represents a named domain identity and persists its membership through a domain data-access
 * object over the context's storage. The name is stored upper-cased, and members live in an
 * observable collection watched by a change tracker. Load fills that collection from storage with
 * tracking paused, so loaded members do not count as changes. Save writes only the deletions and
 * additions the tracker recorded, in one transaction. The CreateNew methods create the user or
 * group first and add it to Members only on success.
 */
using System;
using System.Security;

using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core.ValueTypes;

namespace OBVATO.Core.DataObjects
{
    public class Domain : Identity
    {
        public Domain(string name, Context context = null) : base(name, context)
        {
            // The base constructor receives the name as given, while this class keeps an
            // upper-cased copy; a null context falls back to the pool's current context.
            m_name = name.ToUpper();
            m_context = context == null ? Contexts.Instance.CurrentContext : context;
            m_members = new UniqueObservableCollection<Identity>();
            m_changeTracker = new ChangeTracker(this);
            m_changeTracker.RegisterCollectionMember(m_members);
            // Tracking starts at construction, so members added before any Load are recorded as
            // additions.
            m_changeTracker.Start();
        }

        public Status Create()
        {
            Status status = Status.UnknownError;
            using (Log.CreateMethodLogger("Create"))
            {
                DbStorageRef dbRef = Context.Storage.NewReference();
                try
                {
                    dbRef.Open(false);
                    dbRef.BeginTransaction();

                    status = GetDADomain().Create(Name);

                    dbRef.EndTransaction(status);
                    dbRef.Close();
                }
                catch (Exception ex)
                {
                    // Any exception is handed to Close, and the status it returns becomes the
                    // method's result.
                    status = dbRef.Close(ex);
                }
            }
            return status;
        }

        public Status CreateNewUser(string name, SecureString password, out User user)
        {
            // The user is built under this domain's name; on failure the out parameter is set to
            // null and Members is left unchanged.
            user = new User(Name, name, password, m_context);
            Status status = Status.Success;

            if ((status = user.Create("LOGIN INHERIT")) != Status.Success)
            {
                user = null;
                return status;
            }

            Members.Add(user);

            return status;
        }

        public Status CreateNewUser(ref User user)
        {
            Status status = Status.Success;
            // The caller's reference is replaced only on success; on failure it still points to
            // the object that was passed in.
            User newUser = new User(user, m_context);

            if ((status = newUser.Create("LOGIN INHERIT")) != Status.Success)
            {
                return status;
            }

            user = newUser;
            Members.Add(newUser);

            return status;
        }

        public Status CreateNewGroup(string name, out Group group)
        {
            Status status = Status.Success;
            group = new Group(Name, name, m_context);

            if ((status = group.Create()) != Status.Success)
            {
                group = null;
                return status;
            }

            Members.Add(group);

            return status;
        }

        public Status Load()
        {
            Status status = Status.UnknownError;
            using (Log.CreateMethodLogger("Load"))
            {
                // Paused so that members filled in by the load are not recorded as changes; it
                // restarts only on success, so after a failed load nothing is tracked until a
                // later load succeeds.
                m_changeTracker.Stop();

                DbStorageRef dbRef = Context.Storage.NewReference();
                try
                {
                    dbRef.Open(true);
                    // The domain name plus a trailing backslash is passed as the key for loading
                    // members.
                    status = GetDADomain().Load(Name + "\\", m_members);
                    dbRef.Close();
                }
                catch (Exception ex)
                {
                    status = dbRef.Close(ex);
                }

                if (status == Status.Success)
                {
                    m_changeTracker.Start();
                }
            }
            return status;
        }

        public Status Save()
        {
            // With no recorded changes this returns Success without opening storage.
            if (!m_changeTracker.HasChanged()) return Status.Success;

            Status status = Status.UnknownError;
            using (Log.CreateMethodLogger("Save"))
            {
                DbStorageRef dbRef = Context.Storage.NewReference();
                try
                {
                    DADomain Domain = GetDADomain();
                    dbRef.Open(false);
                    dbRef.BeginTransaction();
                    var collectionTracker = m_changeTracker.GetCollectionTracker(Members);

                    // Deletions run first, and additions run only if they succeed; both sit in the
                    // same transaction, which ends with the combined status.
                    if ((status = Domain.DeleteMembers(Name, collectionTracker.DeletedItems)) == Status.Success)
                    {
                        status = Domain.AddMembers(Name, collectionTracker.AddedItems);
                    }

                    dbRef.EndTransaction(status);
                    dbRef.Close();

                    if (status == Status.Success)
                    {
                        // Cleared only after a successful save, so a failed save keeps its pending
                        // changes for a retry.
                        m_changeTracker.Clear();
                    }
                }
                catch (Exception ex)
                {
                    status = dbRef.Close(ex);
                }
            }
            return status;
        }

        public UniqueObservableCollection<Identity> Members
        {
            get { return m_members; }
        }

        private DADomain GetDADomain()
        {
            DbStorage storage = m_context.Storage;
            if (storage == null)
            {
                Log.Error("storage not defined!");
                return null;
            }
            return new DADomain(storage);
        }
        private Logger Log
        {
            // The logger is created on first use and reused afterwards.
            get { return m_logger ?? (m_logger = Logger.GetLogger("Domain")); }
        }
   
        internal void SetMembers(UniqueObservableCollection<Identity> members)
        {
            m_members = members;
        }

        private Logger m_logger;
        private Context m_context;
        private ChangeTracker m_changeTracker;
        private UniqueObservableCollection<Identity> m_members;
    }
}
