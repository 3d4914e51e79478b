/*
 * Keeps an index row only for documents that are deleted, the reverse of the other index entries.
 * SyncFrom removes the row of a document that is not deleted. For a deleted document it copies the
 * owner, name, size, folder, deletion time and user, adds the name to the search parts and saves.
 * JaltetroDocCreator gives the base class its documents, and DAIndexedJaltetroDocDeleted stores
 * the rows.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The index entry of a deleted document (same id), which the list of deleted documents reads:
    /// the object it belonged to, its name, size and folder, when and by whom it was deleted.
    /// The searched text is its name.
    /// </summary>
    public class IndexedJaltetroDocDeleted : IndexedObject<JaltetroDoc>
    {
        private const int c_NumberOfPredeterminedColumns = 1;

        public IndexedJaltetroDocDeleted(Context context = null)
            : this(0, context)
        {
        }

        public IndexedJaltetroDocDeleted(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedJaltetroDocDeleted(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedJaltetroDocDeleted(Context.Storage);
        }

        protected override IBusinessObjectCreator<JaltetroDoc> InstanceCreator
        {
            get { return Singleton<JaltetroDocCreator>.Instance; }
        }

        /// <summary>
        /// Keeps the entry of a deleted document and saves it; a document that is not deleted
        /// (restored) has no entry.
        /// </summary>
        public override void SyncFrom(JaltetroDoc doc)
        {
            // The test is inverted compared with the other index entries: a document that is still
            // present, for example after a restore, drops out of this list.
            if (!doc.IsDeleted)
            {
                // Only a stored entry of a document that has an id is deleted.
                if (doc.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = doc.Id;
            // ObjectClassId and ObjectId together name the object that the document belonged to.
            ObjectClassId = doc.ObjectClassId;
            ObjectId = doc.ObjectId;
            Name = doc.Name;
            Size = doc.Size;
            FolderId = doc.FolderId;
            // Without a recorded deletion date, the local time of the sync is stored instead, so
            // every synced entry has a DeletedDate.
            DeletedDate = doc.DeletedDate ?? DateTime.Now;
            // The deleting user is taken to be the document's last modifier.
            DeletedBy = doc.ModifiedBy;

            // Only the name is searched, and finalizing comes after it and before Save.
            AddToSearchParts(Name, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public int ObjectClassId
        {
            get { return Attributes[IndexedJaltetroDocDeletedAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(IndexedJaltetroDocDeletedAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Attributes[IndexedJaltetroDocDeletedAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(IndexedJaltetroDocDeletedAttributes.ObjectId, value); }
        }

        public string Name
        {
            get { return Attributes[IndexedJaltetroDocDeletedAttributes.Name] as string; }
            set { SetAttribute(IndexedJaltetroDocDeletedAttributes.Name, value); }
        }

        public long Size
        {
            get { return Attributes[IndexedJaltetroDocDeletedAttributes.Size].CastTo<long>(); }
            set { SetAttribute(IndexedJaltetroDocDeletedAttributes.Size, value); }
        }

        public int? FolderId
        {
            get { return Attributes[IndexedJaltetroDocDeletedAttributes.FolderId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocDeletedAttributes.FolderId, value); }
        }

        public DateTime? DeletedDate
        {
            get { return Attributes[IndexedJaltetroDocDeletedAttributes.DeletedDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocDeletedAttributes.DeletedDate, value); }
        }

        public string DeletedBy
        {
            get { return Attributes[IndexedJaltetroDocDeletedAttributes.DeletedBy] as string; }
            set { SetAttribute(IndexedJaltetroDocDeletedAttributes.DeletedBy, value); }
        }

        #endregion
    }
}
