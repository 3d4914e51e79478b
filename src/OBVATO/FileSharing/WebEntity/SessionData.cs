using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.FileSharing.WebEntity
{
    /// <summary>
    /// Per-session working state: the session identity, the local document, its file paths and its
    /// permissions. It has no data contract attributes, so it is not part of the service contract.
    /// </summary>
    class SessionData
    {
        /// <summary>
        /// The identity the session was opened with. Its data member names are the wire names, so
        /// changing a Name value breaks compatibility with the service.
        /// </summary>
        public SessionInfo Info { get; set; }
        /// <summary>
        /// The local document the session works on.
        /// </summary>
        public JaltetroDoc JaltetroDoc { get; set; }
        /// <summary>
        /// The current local file path for the session's document.
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// The previous path is kept alongside the current one, so both locations can be handled
        /// when the file changes.
        /// </summary>
        public string OldFilePath { get; set; }
        /// <summary>
        /// The rights attached to the document. UploadedFileInfo.FilePermissions carries no
        /// DataMember either, so permissions are never serialized through those contracts and are
        /// held on the client side only. The same is true for Classifications and Comments. In
        /// UploadedFileInfo, VDRContent nests the same type recursively, and ExpirationDate is
        /// nullable to mean no expiry. In EntityStatistics, LastFileUpdate is in client time and is
        /// null when nothing was synchronized.
        /// </summary>
        public List<FilePermission> Permissions { get; set; }
    }

    /// <summary>
    /// Uploaded file info
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "UploadedFileInfo")]
    public class UploadedFileInfo
    {
        /// <summary>
        /// File name
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "FileName")]
        public string FileName { get; set; }
        /// <summary>
        /// File size
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "Size")]
        public long Size { get; set; }
        /// <summary>
        /// File creation date
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "FileCreation")]
        public System.DateTime FileCreation { get; set; }
        /// <summary>
        /// File modification date
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "FileModification")]
        public System.DateTime FileModification { get; set; }
        /// <summary>
        /// Index.xml object key
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "ObjectKey")]
        public string ObjectKey { get; set; }
        /// <summary>
        /// File key
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "FileKey")]
        public string FileKey { get; set; }
        /// <summary>
        /// File group
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "FileGroup")]
        public string FileGroup { get; set; }
        /// <summary>
        /// Show vdr table of content
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "ShowTableOfContent")]
        public bool ShowTableOfContent { get; set; }
        /// <summary>
        /// Login keys of the users allowed to see the file
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "AllowedUsers")]
        public string[] AllowedUsers { get; set; }
        /// <summary>
        /// Login keys of allowed users who are not notified of the upload
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "ExcludedNotifyUsers")]
        public string[] ExcludedNotifyUsers { get; set; }
        /// <summary>
        /// Vdr files
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "VDRContent")]
        public UploadedFileInfo[] VDRContent { get; set; }

        /// <summary>
        /// Client side file path (only set for input)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "FilePath")]
        public string FilePath { get; set; }
        /// <summary>
        /// Client side folder path (only set for input)
        /// </summary>       
        [System.Runtime.Serialization.DataMember(Name = "FolderPath")]
        public string FolderPath { get; set; }
        /// <summary>
        /// Delete source after copy
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "DeleteOnCopy")]
        public bool DeleteOnCopy { get; set; }
        /// <summary>
        /// allowed actors 
        /// </summary>
        public List<FilePermission> FilePermissions { get; set; }

        /// <summary>
        /// Files Classification
        /// </summary>
        public List<ClassificationItem> Classifications { get; set; }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        /// <value>
        /// The expiration date.
        /// </value>
        [System.Runtime.Serialization.DataMember(Name = "ExpirationDate")]
        public System.Nullable<System.DateTime> ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
        public string Comments { get; set; }
    }

    /// <summary>
    /// Info required to start a session
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "SessionInfo")]
    public class SessionInfo
    {
        /// <summary>
        /// Entity name
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "EntityName")]
        public string EntityName { get; set; }
        /// <summary>
        /// Active user
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "CurrentUser")]
        public string CurrentUser { get; set; }
        /// <summary>
        /// Remote entity key
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "EntityKey")]
        public string EntityKey { get; set; }
        /// <summary>
        /// Remote active user key
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "CurrentUserKey")]
        public string CurrentUserKey { get; set; }
    }

    /// <summary>
    /// Entity level file sharing statistics
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "EntityStatistics")]
    public class EntityStatistics
    {
        /// <summary>
        /// EntityKey
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "EntityKey")]
        public string EntityKey { get; set; }
        /// <summary>
        /// Number of Actors
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "ActorCount")]
        public int ActorCount { get; set; }
        /// <summary>
        /// Number of Matters
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "MatterCount")]
        public int MatterCount { get; set; }
        /// <summary>
        /// Number of file
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "FileCount")]
        public int FileCount { get; set; }
        /// <summary>
        /// When last file was sync (in client time)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "LastFileUpdate")]
        public System.Nullable<System.DateTime> LastFileUpdate { get; set; }

        /// <summary>
        /// Complete raw statistics (usable to show more details when a reset fails)
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "CompleteStats")]
        public string CompleteStats { get; set; }
    }
}
