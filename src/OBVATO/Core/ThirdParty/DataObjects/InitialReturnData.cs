/*
 * Corporate-request data for an initial return. Its inner payload is the JCDataExtractBaseMetaData
 * type also used for data extracts, and it exposes only the matter id, with change notification.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.ThirdParty.DataObjects
{
	public class InitialReturnData : CorpoRequestData
	{
		public InitialReturnData(Context context = null) : this(0, context)
		{
		}


		public InitialReturnData(int internalId, Context context = null) : base(internalId, context)
		{
		}

		public InitialReturnData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
		{
		}
		public int MatterId
		{
			get => InitialReturnMetaData.MatterId;
			set
			{
				if (InitialReturnMetaData.MatterId != value)
				{
					InitialReturnMetaData.MatterId = value;
					NotifyPropertyChanged(nameof(MatterId));
				}
			}
		}

		private JCDataExtractBaseMetaData InitialReturnMetaData
		{
			get
			{
				// An inner payload of any other type is replaced by an empty one. The outer
				// payload must be a JCCorpoRequestBaseMetaData for the cast to succeed.
				if (!((ObjectData as JCCorpoRequestBaseMetaData).Data is JCDataExtractBaseMetaData))
					(ObjectData as JCCorpoRequestBaseMetaData).Data = new JCDataExtractBaseMetaData();
				
				return (ObjectData as JCCorpoRequestBaseMetaData).Data as JCDataExtractBaseMetaData; ;
			}
		}
	}
}
