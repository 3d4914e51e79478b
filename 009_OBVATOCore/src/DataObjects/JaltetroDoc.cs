using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: the position of each member is its value, and Folder is kept so that the
    /// later members keep their values.
    /// </summary>
    public enum JaltetroDocAttributes
    {
        ObjectClassId,

        ObjectId,

        Name,

        /// <summary>
        /// Physical key in the storage system. (Null for virtual document)
        /// </summary>
        PhysicalKey,

        /// <summary>
        /// Specifies the document is a virtual (Not stored in a physical way)
        /// </summary>
        IsVirtual,
        
        /// <summary>
        /// Define if the object is virtual
        /// </summary>
        VirtualType,

        Size,

        /// <summary>File creation date without time part</summary>
        FileCreation,

        /// <summary>File last modification date without time part</summary>
        FileModification,

        /// <summary>User defined date</summary>
        UserDefinedDate,

        /// <summary>
        /// Superseded by FolderId; it stays in place so that the members after it keep their
        /// values.
        /// </summary>
        [Obsolete]
        Folder,

        
        IsCheckedout,

        CheckoutTime,

        CheckoutUserId,

        FolderId,

        BucketKey,

        LastAccess,

        DeletedDate,

        VDRId,

        Comments

    }


    /// <summary>
    /// Implicit numbering: append new report attributes at the end so the existing indexes stay the
    /// same.
    /// </summary>
    public enum JaltetroDocReportAttributes
    {
        MatterId,

        MatterClassId,

        MatterNumber,

        InfoBureauId,

        InfoBureauName,

        FileName,

        FileDate,

        DateRef,

        FileSize,

        ClassificationItems,

        ClassificationDefs,

        FolderId,

        FolderName,

        VirtualType,

        ActivityId,

        ActivityDescription,

        ActivityStartDate,

        ChatId,

        ChatTitleObject,

        ChatStartDate,

        ObjectClassId,

        ObjectClassName,

        ClientName,

        ClientActorId,

        MatterDescription,

        ChatParticipantIds,
        
        // Added for report on dbname.gdefileextension view
        ExtensionName,

        ExtensionIcon,

        ExtensionDefaultIcon,

        IsLocked,

        LockActorId,

        ReadOn,

        MsgFrom,

        MsgTo,

        MsgCc,

        MsgSubject,

        MsgDate,

        MsgAttachement,
        VersionCount,


        ActorId,

        ActorName,

        NumberDescriptorName,

        NumberJurisdictionName,

        NumberStartDate,

        NumberEndDate,

        NumberDescriptorId,

        NumberDescriptorConfidentialId,

        ObjectId,

        ObjectLabel,

        ObjectStartDate,
    }


    public enum JaltetroDocFileExtensionAttributes
    {
        Name,
        File,
        DefaultFile,
    }


    public enum JaltetroDocVersionAttributes
    {
        JaltetroDocId,
        PhysicalKey,
        FileTimestamp,
        Comments,
        Size,
        BucketKey


    }

    public enum JaltetroDocUserAttributes
    {
        JaltetroDocId,
        UserLoginId,
        ReadOn

    }

    /// <summary>
    /// Values are explicit and stored, so a new entity takes the next free number.
    /// </summary>
    public enum JaltetroEntity
    {
        JaltetroDoc = 0,
        JaltetroMapping = 1,
        JaltetroFolder = 2,

        /// <summary>Document de position externe à FenveVex. Correspond à des docs d'une await source. </summary>
        ExternalJaltetroDoc = 3,
        JaltetroNetGovern = 4,
    
        /// <summary>Metadata for known file types extensions.</summary>
        FileExtension = 5,

          /// <summary>Gestion des utilisateurs qui ont lu un document.</summary>
        JaltetroDocUser = 6,

        JaltetroDocVersion =7
    }



    /// <summary>
    /// Representatif d'un fichier externe à FENVEVEX
    /// </summary>
    public enum JaltetroMappingAttributes
    {
        ObjectClassId,

        ObjectId,

        Path,

        Name
    }



    public enum JaltetroDocDeletedReportAttributes
    {
        MatterId,

        MatterClassId,

        MatterNumber,

        InfoBureauId,

        InfoBureauName,
        
        FileName,

        DeletedDate,

        DateRef,

        FileSize,

        FolderId,

        FolderName,

        DeletedBy,

        ActivityId,
    }
}
