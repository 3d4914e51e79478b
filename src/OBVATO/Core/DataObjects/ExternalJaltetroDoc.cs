using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A file received from outside (a scanner, an e-mail box, an add-in...) waiting to be filed as a document of a matter: the office, folder, user and matter it is meant for, its file name, its id in the source and the source.
    /// </summary>
    public class ExternalJaltetroDoc : BusinessObject
    {
        public ExternalJaltetroDoc(Context context = null) : base(context)
        {
        }

        public ExternalJaltetroDoc(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ExternalJaltetroDoc(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAExternalJaltetroDoc(Context.Storage);
        }

        /// <summary>
        /// The external document lists read the search index: its entry follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
                SyncIndex();
            return saved;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the external document in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            new IndexSynchro<ExternalJaltetroDoc>(Context, Singleton<ExternalJaltetroDocCreator>.Instance, Singleton<IndexedExternalJaltetroDocCreator>.Instance).Sync(this);
        }

        public override string ToString()
        {
            return FileName ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The document the file became (null while it is not filed).
        /// </summary>
        public int? JaltetroDocId
        {
            get { return Attributes[ExternalJaltetroDocAttributes.JaltetroDocId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalJaltetroDocAttributes.JaltetroDocId, value); }
        }

        public int? OfficeId
        {
            get { return Attributes[ExternalJaltetroDocAttributes.OfficeId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalJaltetroDocAttributes.OfficeId, value); }
        }

        public int? FolderId
        {
            get { return Attributes[ExternalJaltetroDocAttributes.FolderId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalJaltetroDocAttributes.FolderId, value); }
        }

        /// <summary>
        /// The actor (user) the file is for.
        /// </summary>
        public int? UserActorId
        {
            get { return Attributes[ExternalJaltetroDocAttributes.UserActorId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalJaltetroDocAttributes.UserActorId, value); }
        }

        public int? MatterId
        {
            get { return Attributes[ExternalJaltetroDocAttributes.MatterId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalJaltetroDocAttributes.MatterId, value); }
        }

        public string FileName
        {
            get { return Attributes[ExternalJaltetroDocAttributes.FileName] as string; }
            set { SetAttribute(ExternalJaltetroDocAttributes.FileName, value); }
        }

        /// <summary>
        /// The id of the file in its source.
        /// </summary>
        public string ExternalId
        {
            get { return Attributes[ExternalJaltetroDocAttributes.ExternalId] as string; }
            set { SetAttribute(ExternalJaltetroDocAttributes.ExternalId, value); }
        }

        /// <summary>
        /// The source the file comes from.
        /// </summary>
        public string EntrySource
        {
            get { return Attributes[ExternalJaltetroDocAttributes.EntrySource] as string; }
            set { SetAttribute(ExternalJaltetroDocAttributes.EntrySource, value); }
        }

        #endregion
    }
}
