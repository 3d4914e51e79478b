/*
 * JSON view models for documents: the reply to an upload, an editable document with change
 * notifications, a flat index row and a role link. JaltetroDocViewModel inherits
 * NotifyPropertyChanged from JCBaseModel. Its Name, UserDefinedDate, FolderId, Classifications and
 * Notes setters raise that notification, while its other properties are plain auto-properties that
 * raise nothing.
 */
using System;
using System.Collections.Generic;
using OBVATO.WebApi.Client;
using OBVATO.DataContracts;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.BusinessMgmt;
using OBVATO.Core.ThirdParty.DataContracts;
using OBVATO.Core.DocGenerator;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    /// <summary>
    /// DocumentUploader deserializes this from each upload reply, and its part loop continues only
    /// while Success is true, so a reply without Success reads as false and stops the upload.
    /// </summary>
    [JCDocBookmark("UploadResultViewModel")]
    public class UploadResultViewModel
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }
        [JsonProperty("AlreadyExist")]
        public bool AlreadyExist { get; set; }
        [JsonProperty("Error")]
        public string Error { get; set; }
        [JsonProperty("PreventRetry")]
        public bool PreventRetry { get; set; }
        [JsonProperty("Reset")]
        public bool Reset { get; set; }
        /// <summary>
        /// Plain int, so a reply without this key reads as 0.
        /// </summary>
        [JsonProperty("JaltetroDocId")]
        public int JaltetroDocId { get; set; }
    }

    [JCDocBookmark("JaltetroDocViewModel")]
    public class JaltetroDocViewModel : JCBaseModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }  // The Id 

        [JsonProperty("PhysicalKey")]
        public string PhysicalKey { get; set; }

        private string m_Name;
        [JsonProperty("Name")]
        public string Name
        {
            get { return m_Name; }
            set
            {
                // Because of the equality check, assigning the current value again raises no
                // PropertyChanged event.
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        [JsonProperty("ModifiedOn")]
        public DateTime? ModifiedOn { get; set; }
        [JsonProperty("Size")]
        public long Size { get; set; }

        [JsonProperty("ObjectId")]
        public int ObjectId { get; set; }

        [JsonProperty("ObjectClassId")]
        public int ObjectClassId { get; set; }

        private DateTime? m_UserDefinedDate;
        [JsonProperty("UserDefinedDate")]
        public DateTime? UserDefinedDate
        {
            get { return m_UserDefinedDate; }
            set
            {
                // Nullable comparison: null against null counts as equal, so clearing an already
                // empty date raises nothing.
                if (m_UserDefinedDate != value)
                {
                    m_UserDefinedDate = value;
                    NotifyPropertyChanged("UserDefinedDate");
                }
            }
        }

        private ObservableItemCollection<ClassificationItemLinkViewModel> m_Classifications;
        [JsonProperty("Classifications")]
        public ObservableItemCollection<ClassificationItemLinkViewModel> Classifications
        {
            get
            {
                // Created on first read, so the getter never returns null; the new empty
                // collection is created without raising a notification.
                if (this.m_Classifications == null)
                    this.m_Classifications = new ObservableItemCollection<ClassificationItemLinkViewModel>();
                return this.m_Classifications;
            }
            set
            {
                // Reference comparison: assigning the same collection instance is ignored, while a
                // null is stored and the next read replaces it with a fresh empty collection.
                if (this.m_Classifications != value)
                {
                    this.m_Classifications = value;
                    this.NotifyPropertyChanged("Classifications");
                }
            }
        }

        private ObservableItemCollection<NoteViewModel> m_Notes;
        [JsonProperty("Notes")]
        public ObservableItemCollection<NoteViewModel> Notes
        {
            get
            {
                // Same lazy creation as Classifications: reading Notes after setting it to null
                // returns a new empty collection.
                if (this.m_Notes == null)
                    this.m_Notes = new ObservableItemCollection<NoteViewModel>();
                return this.m_Notes;
            }
            set
            {
                if (this.m_Notes != value)
                {
                    this.m_Notes = value;
                    this.NotifyPropertyChanged("Notes");
                }
            }
        }

        [JsonProperty("IsVirtual")]
        public bool IsVirtual { get; set; }
        [JsonProperty("IsVirtualToBeUploaded")]
        public bool IsVirtualToBeUploaded { get; set; }
        [JsonProperty("AlreadyExist")]
        public bool AlreadyExist { get; set; }

        private int? m_FolderId;
        [JsonProperty("FolderId")]
        public int? FolderId
        {
            get { return m_FolderId; }
            set
            {
                // FolderId is int?, so null means no folder and is compared like any other value;
                // changing to or from null raises the event.
                if (m_FolderId != value)
                {
                    m_FolderId = value;
                    NotifyPropertyChanged("FolderId");
                }
            }
        }

        /// <summary>
        /// FolderName and AvailableFolders are not tied to FolderId here; changing FolderId leaves
        /// both as they were.
        /// </summary>
        [JsonProperty("FolderName")]
        public string FolderName { get; set; }
        [JsonProperty("AvailableFolders")]
        public IEnumerable<FlatJaltetroFolderViewModel> AvailableFolders { get; set; }
    }

    /// <summary>
    /// Listing row with no change notification; both dates are nullable and Size is a long.
    /// </summary>
    [JCDocBookmark("IndexedJaltetroDocViewModel")]
    public class IndexedJaltetroDocViewModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Name")]
        public string Name { get; set; }
        [JsonProperty("ModifiedDate")]
        public DateTime? ModifiedDate { get; set; }
        [JsonProperty("ReferenceDate")]
        public DateTime? ReferenceDate { get; set; }
        [JsonProperty("Storage")]
        public string Storage { get; set; }
        [JsonProperty("Size")]
        public long Size { get; set; }
        [JsonProperty("Folder")]
        public string Folder { get; set; }
        [JsonProperty("IsPdf")]
        public bool IsPdf { get; set; }
        [JsonProperty("FileType")]
        public string FileType { get; set; }
    }

    /// <summary>
    /// Name holds a LocalizableStringViewModel rather than a string, and RoleId links the item to a
    /// role by id.
    /// </summary>
    [JCDocBookmark("RoleObjectLinkItemViewModel")]
    public class RoleObjectLinkItemViewModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Name")]
        public LocalizableStringViewModel Name { get; set; }
        [JsonProperty("RoleId")]
        public int RoleId { get; set; }
    }
}
