/*
 * Keeps a flat copy of a document in its own row under the document's id, so document lists can
 * filter on its owner, name, extension, size, dates, folder, check-out and classifications without
 * loading the document. SyncFrom loads the owning object through BTClassId to store its display
 * text next to the document's name. It then derives the extension and the file date, builds the
 * search text from the name and that display text, and saves; a deleted document deletes the row
 * instead. The properties map one attribute each.
 */
using System;
using System.IO;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a document (table of IndexedJaltetroEntity.Doc, same id): the
    /// object it belongs to (class, id and its description), its name, extension, size, dates,
    /// folder, virtual type, check-out and classifications, which the document lists and filters
    /// read. The searched texts are the name and the description of its object.
    /// </summary>
    public class IndexedJaltetroDoc : IndexedObject<JaltetroDoc>
    {
        /// <summary>
        /// Handed to IndexedObject by every constructor; this entry passes 2, where activities and
        /// actors pass 3.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 2;

        public IndexedJaltetroDoc(Context context = null)
            : this(0, context)
        {
        }

        public IndexedJaltetroDoc(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedJaltetroDoc(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedJaltetroDoc(Context.Storage);
        }

        protected override IBusinessObjectCreator<JaltetroDoc> InstanceCreator
        {
            get { return Singleton<JaltetroDocCreator>.Instance; }
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        /// <summary>
        /// Brings the entry in line with the document and saves it; a deleted document removes
        /// its entry.
        /// </summary>
        public override void SyncFrom(JaltetroDoc doc)
        {
            if (doc.IsDeleted)
            {
                // Only a stored entry of a saved document is deleted, and nothing is saved after
                // the delete.
                if (doc.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = doc.Id;
            ObjectClassId = doc.ObjectClassId;
            ObjectId = doc.ObjectId;
            // The owner is loaded only for an ObjectId above 0. A document with ObjectId 0, or
            // whose owner does not load, gets a null ObjectDescription and adds nothing from it to
            // the search text.
            BusinessObject owner = doc.ObjectId > 0 ? BTClassId.GetBusinessObject(doc.ObjectClassId, doc.ObjectId, Context) : null;
            ObjectDescription = owner != null ? BTClassId.GetDisplayStringValue(owner) : null;
            Name = doc.Name;
            // A null or empty name gives null. Otherwise the extension loses its dot and is
            // lower-cased: "Report.PDF" gives "pdf", "a.tar.gz" gives "gz", and a name with no dot
            // gives an empty string.
            ExtensionName = string.IsNullOrEmpty(doc.Name) ? null : Path.GetExtension(doc.Name).TrimStart('.').ToLowerInvariant();
            Size = doc.Size;
            // The modification date wins, and the creation date is used only when no modification
            // date is set.
            FileDate = doc.FileModification ?? doc.FileCreation;
            UserDefinedDate = doc.UserDefinedDate;
            LastAccess = doc.LastAccess;
            FolderId = doc.FolderId;
            // A physical document stores null even if its VirtualType attribute holds a value, so
            // only virtual documents can be filtered by type.
            VirtualType = doc.IsVirtual ? doc.VirtualType : null;
            VDRId = doc.VDRId;
            IsCheckedout = doc.IsCheckedout;
            CheckoutUserId = doc.CheckoutUserId;
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(doc.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(doc.Classifications);

            // The parts are added before FinalizeSearchParts, which runs before Save.
            AddToSearchParts(Name, true);
            AddToSearchParts(ObjectDescription, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public int ObjectClassId
        {
            get { return Attributes[IndexedJaltetroDocAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(IndexedJaltetroDocAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Attributes[IndexedJaltetroDocAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(IndexedJaltetroDocAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The description of the object the document belongs to.
        /// </summary>
        public string ObjectDescription
        {
            get { return Attributes[IndexedJaltetroDocAttributes.ObjectDescription] as string; }
            set { SetAttribute(IndexedJaltetroDocAttributes.ObjectDescription, value); }
        }

        public string Name
        {
            get { return Attributes[IndexedJaltetroDocAttributes.Name] as string; }
            set { SetAttribute(IndexedJaltetroDocAttributes.Name, value); }
        }

        /// <summary>
        /// The extension of the file name, without its dot and in lower case.
        /// </summary>
        public string ExtensionName
        {
            get { return Attributes[IndexedJaltetroDocAttributes.ExtensionName] as string; }
            set { SetAttribute(IndexedJaltetroDocAttributes.ExtensionName, value); }
        }

        public long Size
        {
            // The size is kept as a long, so files over the int range still index correctly.
            get { return Attributes[IndexedJaltetroDocAttributes.Size].CastTo<long>(); }
            set { SetAttribute(IndexedJaltetroDocAttributes.Size, value); }
        }

        public DateTime? FileDate
        {
            get { return Attributes[IndexedJaltetroDocAttributes.FileDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocAttributes.FileDate, value); }
        }

        public DateTime? UserDefinedDate
        {
            get { return Attributes[IndexedJaltetroDocAttributes.UserDefinedDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocAttributes.UserDefinedDate, value); }
        }

        public DateTime? LastAccess
        {
            get { return Attributes[IndexedJaltetroDocAttributes.LastAccess].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocAttributes.LastAccess, value); }
        }

        public int? FolderId
        {
            get { return Attributes[IndexedJaltetroDocAttributes.FolderId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocAttributes.FolderId, value); }
        }

        public string VirtualType
        {
            get { return Attributes[IndexedJaltetroDocAttributes.VirtualType] as string; }
            set { SetAttribute(IndexedJaltetroDocAttributes.VirtualType, value); }
        }

        public int? VDRId
        {
            get { return Attributes[IndexedJaltetroDocAttributes.VDRId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocAttributes.VDRId, value); }
        }

        public bool IsCheckedout
        {
            get { return Attributes[IndexedJaltetroDocAttributes.IsCheckedout].CastTo<bool>(); }
            set { SetAttribute(IndexedJaltetroDocAttributes.IsCheckedout, value); }
        }

        public int? CheckoutUserId
        {
            get { return Attributes[IndexedJaltetroDocAttributes.CheckoutUserId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedJaltetroDocAttributes.CheckoutUserId, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedJaltetroDocAttributes.ClassificationDefIds] as int[]; }
            set { SetAttribute(IndexedJaltetroDocAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedJaltetroDocAttributes.ClassificationItemIds] as int[]; }
            set { SetAttribute(IndexedJaltetroDocAttributes.ClassificationItemIds, value); }
        }

        #endregion
    }
}
