using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class ConsignoRequest : ThirdPartyData
	{

		/// <summary>
		/// Chains to the id constructor with 0 as the internal id.
		/// </summary>
		public ConsignoRequest(Context context = null) : this(0, context)
		{
		}


		public ConsignoRequest(int internalId, Context context = null) : base(internalId, context)
		{
		}

		public ConsignoRequest(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
		{
		}
	}
}
