/*
 * Holds one editable row of a bulk permission edit: the login actor and login name as first loaded
 * (OldActorId, OldEmailAddress) beside the values the user picks (NewActorId, EmailAddress,
 * Deleted). Each setter with a backing field raises NotifyPropertyChanged only when the value
 * actually changes. PublishedFileMultiEditModel builds these rows and later compares the old
 * values with the new ones to decide whether to add, remove, swap or re-address a permission.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class FilePermissionMultiEditModel : JCBaseModel
    {
        private string m_OldEmailAddress;
        private string m_EmailAddress;
        public FilePermissionMultiEditModel()
        { }

        #region Properties

        /// <summary>
        /// True when the actor's permissions cover fewer files than were selected.
        /// </summary>
        private bool m_IsPartial;
        public bool IsPartial
        {
            get { return m_IsPartial; }
            set
            {
                if (m_IsPartial != value)
                {
                    m_IsPartial = value;
                    NotifyPropertyChanged("IsPartial");
                }
            }
        }

        /// <summary>
        /// Stays 0 on the row for files with no permission, which SetPublishedFileEditModels treats
        /// as an add rather than a change to an existing actor.
        /// </summary>
        private int m_OldActorId;
        public int OldActorId
        {
            get { return m_OldActorId; }
            set
            {
                if (m_OldActorId != value)
                {
                    m_OldActorId = value;
                    NotifyPropertyChanged("OldActorId");
                }
            }
        }

        /// <summary>
        /// Starts equal to OldActorId on loaded rows. Setting it to 0 removes the old actor from
        /// every file.
        /// </summary>
        private int m_NewActorId;
        public int NewActorId
        {
            get { return m_NewActorId; }
            set
            {
                if (m_NewActorId != value)
                {
                    m_NewActorId = value;
                    NotifyPropertyChanged("NewActorId");
                }
            }
        }

        private bool m_Deleted;
        public bool Deleted
        {
            get { return m_Deleted; }
            set
            {
                if (m_Deleted != value)
                {
                    m_Deleted = value;
                    NotifyPropertyChanged("Deleted");
                }
            }
        }

        private string m_ActorName;
        public string ActorName
        {
            get { return m_ActorName; }
            set
            {
                if (m_ActorName != value)
                {
                    m_ActorName = value;
                    NotifyPropertyChanged("ActorName");
                }
            }
        }
        /// <summary>
        /// Distinct LinkToObjectId values of the files this row covers.
        /// </summary>
        public int[] MatterIds { get; set; }
        /// <summary>
        /// Set only on the row for files without any permission. When present, an added actor goes
        /// to just these file ids instead of to every file.
        /// </summary>
        public int[] EmptyIds { get; set; }
        /// <summary>
        /// Login name at load time. It is compared with EmailAddress to detect an email-only change
        /// when the actor stays the same.
        /// </summary>
        public string OldEmailAddress
        {
            get { return m_OldEmailAddress; }
            set
            {
                if (m_OldEmailAddress != value)
                {
                    m_OldEmailAddress = value;
                    NotifyPropertyChanged("OldEmailAddress");
                }
            }
        }
        public string EmailAddress
        {
            get => m_EmailAddress;
            set
            {
                if (m_EmailAddress != value)
                {
                    m_EmailAddress = value;
                    NotifyPropertyChanged("EmailAddress");
                }
            }
        }
        public EmailCollection Emails { get; set; }

        #endregion
    }
}
