using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a file received from outside (same id and fields), which the list
    /// of the files to file reads. The searched texts are the file name and the source.
    /// </summary>
    public class IndexedExternalJaltetroDoc : IndexedObject<ExternalJaltetroDoc>
    {
        private const int c_NumberOfPredeterminedColumns = 2;

        public IndexedExternalJaltetroDoc(Context context = null)
            : this(0, context)
        {
        }

        public IndexedExternalJaltetroDoc(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedExternalJaltetroDoc(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedExternalJaltetroDoc(Context.Storage);
        }

        protected override IBusinessObjectCreator<ExternalJaltetroDoc> InstanceCreator
        {
            get { return Singleton<ExternalJaltetroDocCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the file and saves it; a deleted file removes its entry.
        /// </summary>
        public override void SyncFrom(ExternalJaltetroDoc doc)
        {
            if (doc.IsDeleted)
            {
                if (doc.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = doc.Id;
            JaltetroDocId = doc.JaltetroDocId;
            OfficeId = doc.OfficeId;
            FolderId = doc.FolderId;
            UserActorId = doc.UserActorId;
            MatterId = doc.MatterId;
            FileName = doc.FileName;
            ExternalId = doc.ExternalId;
            EntrySource = doc.EntrySource;

            AddToSearchParts(FileName, true);
            AddToSearchParts(EntrySource, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        /// <summary>
        /// The document the file became (null while it is not filed).
        /// </summary>
        public int? JaltetroDocId
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.JaltetroDocId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedExternalJaltetroDocAttributes.JaltetroDocId, value); }
        }

        public int? OfficeId
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.OfficeId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedExternalJaltetroDocAttributes.OfficeId, value); }
        }

        public int? FolderId
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.FolderId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedExternalJaltetroDocAttributes.FolderId, value); }
        }

        /// <summary>
        /// The actor (user) the file is for.
        /// </summary>
        public int? UserActorId
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.UserActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedExternalJaltetroDocAttributes.UserActorId, value); }
        }

        public int? MatterId
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.MatterId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedExternalJaltetroDocAttributes.MatterId, value); }
        }

        public string FileName
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.Filename] as string; }
            set { SetAttribute(IndexedExternalJaltetroDocAttributes.Filename, value); }
        }

        /// <summary>
        /// The id of the file in its source.
        /// </summary>
        public string ExternalId
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.ExternalId] as string; }
            set { SetAttribute(IndexedExternalJaltetroDocAttributes.ExternalId, value); }
        }

        /// <summary>
        /// The source the file comes from.
        /// </summary>
        public string EntrySource
        {
            get { return Attributes[IndexedExternalJaltetroDocAttributes.EntrySource] as string; }
            set { SetAttribute(IndexedExternalJaltetroDocAttributes.EntrySource, value); }
        }

        #endregion
    }
}
