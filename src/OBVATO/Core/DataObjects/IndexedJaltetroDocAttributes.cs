using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: Folder is kept so that the later members keep their values.
    /// </summary>
    public enum IndexedJaltetroDocAttributes
    {
        ObjectClassId,

        ObjectId,

        ObjectDescription,

        /// <summary>Corresponding FILENAME</summary>
        Name,

        /// <summary>SIZE</summary>
        Size,

        /// <summary>FILE DATE</summary>
        FileDate,

        /// <summary>USER DEFINED DATE</summary>
        UserDefinedDate,

        /// <summary>FOLDER</summary>
        [Obsolete]
        Folder,

        /// <summary>CLASSIFICATION DEFS ID</summary>
        ClassificationDefIds,

        /// <summary>CLASSIFICATION ITEM IDS</summary>
        ClassificationItemIds,

        VirtualType,

        FolderId,

        LastAccess,

        VDRId,
        
        // Added for Adedtional filters
        /// <summary>
        /// Filter from dbname.gdefileextension view
        /// </summary>
        ExtensionName,

        IsCheckedout,

        CheckoutUserId,

        // Other names callers give the same values (the owner object of the document).
        IndexableObjId = ObjectId,
        IndexableClass = ObjectClassId,
        Actor = ObjectId,
        DocClassId = ObjectClassId,
    }
}
