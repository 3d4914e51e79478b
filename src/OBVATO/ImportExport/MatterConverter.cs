	/*
	 * Converts matters between DCMatter and Matter. The numeric matter type picks which Matter
	 * subclass a new import creates. Import copies number and description, then resolves the
	 * matter type classification. It sets the language, converts classifications and intervenors,
	 * and deserializes optional JSON metadata. It requires a current bureau. For type 10 it copies
	 * the client intervenor's actor onto the corporate matter. Several failures throw
	 * XMLImportFailedException instead of returning false. Export writes the type's system id,
	 * plus a mapped key when the system id is 0. It copies non-empty text fields and the child
	 * lists, and serializes the metadata to JSON.
	 */
	using System;
	using OBVATO.Utilities;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataObjects;
	using OBVATO.DataContracts;
	using OBVATO.Classes;
    using Newtonsoft.Json;
    using OBVATO.Core;
    using OBVATO.Core.BusinessTools;
namespace OBVATO.ImportExport
{
	public class MatterConverter : ObjectConverter<DCMatter, Matter>
	{
		public MatterConverter(ConverterContext context) : base(context)
		{
		}

		protected override Matter CreateObject(DCMatter dcMatter, BusinessObject parent)
		{
			// Type 10 creates a CorporateBookMatter, 12 a DevMatter and 23 a ClientMatter. Any
			// other value creates a plain Matter.
			if (dcMatter.MatterType == 10) return new CorporateBookMatter( Context );
            else if (dcMatter.MatterType == 12) return new DevMatter(Context);
            else if (dcMatter.MatterType == 23) return new ClientMatter(Context);
            else return new Matter(Context );
		}

		protected override DCMatter CreateObject(Matter matter)
		{
			return new DCMatter();
		}

		protected override Matter LoadObject(int id)
		{
			return Singleton<MatterCreator>.Instance.Create(id, Context);
		}

		protected override bool DoConvert(DCMatter dcMatter, Matter matter, BusinessObject parent)
		{
			bool convertSucceeded = base.DoConvert(dcMatter, matter, parent);
			// Any exception thrown below still passes through the using block, which disposes the
			// method logger.
			using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "DoConvert(DCMatter dcMatter, Matter matter)"))
			{
				matter.Number = dcMatter.Number;
				matter.Description = dcMatter.Description;
				// The classification is resolved from the numeric matter type or the key. An undefined type
				// aborts the import with an exception instead of returning false.
				ClassificationItem classification = BTClassification.GetClassification(Context, ClassificationSystemIds.MatterTypes, dcMatter.MatterType, true);

                // A key replaces the classification found by number only when it maps to a
                // positive id and the creator returns an item. For example, a key that maps to id
                // 57 uses classification 57 even if MatterType also matched.
                if (!string.IsNullOrEmpty(dcMatter.MatterTypeKey))
                {
                    BusinessObjectIdMapper mapper = new BusinessObjectIdMapper(Context, "");
                    int id = mapper.GetObjectIdFromKey(dcMatter.MatterTypeKey);
                    if (id > 0)
                    {
                        ClassificationItem newClassification = Singleton<ClassificationItemCreator>.Instance.Create(id, Context);
                        if (newClassification != null) classification = newClassification;
                    }
                }
                if (classification == null)
                {
                    throw new XMLImportFailedException(dcMatter, "Undefined matter type.");
                }
				matter.MatterTypeId = classification.Id;
                // Without a language in the contract, the matter's existing Language is kept.
                if (!string.IsNullOrEmpty(dcMatter.Language))
                {
                    matter.Language = new JCLanguage(dcMatter.Language);
                }
                // Both child lists are converted with the matter as their parent, so each child
                // converter receives this matter.
                ConvertHelpers.Convert(dcMatter.Classifications, matter.Classifications, matter, Context);
                ConvertHelpers.Convert(dcMatter.Intervenors, matter.Intervenors, matter, Context);

                if (!string.IsNullOrEmpty(dcMatter.MetaData))
                {
                    MetaData metadata = new MetaData(Context) { ObjectClassId = matter.ClassId };
                    // Deserialization goes through MetaDataConverter, and a null result makes the
                    // check below throw. Note that the metadata is already attached to the matter
                    // at that point.
                    metadata.MetaDataObject = JsonConvert.DeserializeObject<BaseMetaData>(dcMatter.MetaData, new MetaDataConverter());
                    matter.MatterTypeMetaData = metadata;
                    if (matter.MatterTypeMetaData.MetaDataObject == null)
                    {
                        throw new XMLImportFailedException(dcMatter, "Failed to create Metadata for this matter.");
                    }
                }
                // A matter is never imported without a bureau. The exception is raised with no
                // data object, unlike the other failures, which pass dcMatter.
                InfoBureau bureau = Context.GetCurrentInfoBureau();
                
                if (bureau != null)
                {
                    matter.InfoBureauRef = bureau;
                }
                else
                {
                    throw new XMLImportFailedException(null, "Aucun bureau n'a été trouvé.");
                }

                // This step comes after the intervenor list has been converted on the same matter.
                // ForActorId stays unchanged when no client is found.
                if (dcMatter.MatterType == 10)
                {
                    CorporateBookMatter corporate = matter as CorporateBookMatter;
                    Intervenor client = BTIntervenor.GetClient(corporate);
                    if (client != null)
                    {
                        corporate.ForActorId = client.ActorId;
                    }
                }
			}
			return convertSucceeded;
		}

		protected override void DoConvert(Matter matter, DCMatter dcMatter)
		{
			base.DoConvert(matter, dcMatter);
            // When the type has system id 0, a key from the mapper is exported as well, so import
            // can resolve the type through MatterTypeKey.
            dcMatter.MatterType = matter.MatterTypeSystemId;
            if (matter.MatterTypeRef.SystemId == 0)
            {
                BusinessObjectIdMapper mapper = new BusinessObjectIdMapper(matter.Context, "FileSharingPublicKey");
                dcMatter.MatterTypeKey = mapper.GetObjectKey(matter.MatterTypeRef);
            }
			// Empty number or description leaves the contract field at its default.
			if (!string.IsNullOrEmpty(matter.Number)) dcMatter.Number = matter.Number;
			if (!string.IsNullOrEmpty(matter.Description)) dcMatter.Description = matter.Description;
            if (matter.Language != null)
            {
                dcMatter.Language = matter.Language.Code;
            }
			dcMatter.Intervenors = ConvertHelpers.Convert<DCIntervenor>(matter.Intervenors, Context);
			dcMatter.Classifications = ConvertHelpers.Convert<DCClassificationItemLink>(matter.Classifications, Context);

            // Metadata is serialized only when both the wrapper and its object exist. Otherwise
            // dcMatter.MetaData is left unset.
            if (matter.MatterTypeMetaData != null && matter.MatterTypeMetaData.MetaDataObject != null)
            {
                dcMatter.MetaData = JsonConvert.SerializeObject(matter.MatterTypeMetaData.MetaDataObject);
            }
		}

        /// <summary>
        /// Returns 0 for an empty id. With business object ids enabled, the id is parsed through
        /// ToBOId. Otherwise it is looked up in the context's id mappings by class id and id, and
        /// stays 0 when the class id is empty or no mapping exists.
        /// </summary>
        private int GetActorId(string stringId, string stringClassId)
        {
            int actorId = 0;
            if (!string.IsNullOrEmpty(stringId))
            {
                if (Context.UseBusinessObjectlId)
                {
                    actorId = stringId.ToBOId();
                }
                else if (!string.IsNullOrEmpty(stringClassId))
                {
                    // None int Ids must be Mapped
					var actorIdMapping = Context.IdMappings.Get(stringClassId, stringId);
                    if (actorIdMapping != null)
                    {
                        actorId = actorIdMapping.ObjectId;
                    }
                }
            }
            return actorId;
        }

		/// <summary>
		/// Creates the logger on first use and reuses it afterwards.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.ImportExport.MatterConverter");
				return m_logger;
			}
		}
		private Logger m_logger = null;
	}
}
