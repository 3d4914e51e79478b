/*
 * Third-party data whose payload is handed out directly as a public ImportMaitreBaseMetaData, so
 * callers edit its fields themselves and this class raises no change notifications for them.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.ThirdParty.DataObjects
{
	public class ImportMaitreData : ThirdPartyData
	{

		public ImportMaitreData(Context context = null) : this(0, context)
		{
		}


		public ImportMaitreData(int internalId, Context context = null) : base(internalId, context)
		{
		}

		public ImportMaitreData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
		{
		}
        public ImportMaitreBaseMetaData MetaData
        {
			get
			{
				// A payload of any other type, or a null one, is replaced by a new empty instance.
				if (!(ObjectData is ImportMaitreBaseMetaData))
					ObjectData = new ImportMaitreBaseMetaData();

				return ObjectData as ImportMaitreBaseMetaData; ;
			}
		}
	}
}
